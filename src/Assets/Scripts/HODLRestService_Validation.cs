/*
 * Checks a new password in a fixed order: length 8 to 64, no whitespace, at least one letter and
 * one digit, then a match with the confirmation. It returns false with the message of the first
 * rule that fails.
 */
using System.Linq;

public partial class HODLRestService
{
    public bool ValidatePassword(out string message, string password, string confirmpw)
    {
        if (password.Length < 8)
        {
            message = "Password must be at least 8 characters long!";
            return false;
        }

        if (password.Length > 64)
        {
            message = "Password cannot be longer than 64 characters!";
            return false;
        }

        // char.IsWhiteSpace rejects tabs and line breaks too, not only spaces.
        if (password.Any(char.IsWhiteSpace))
        {
            message = "Password must not contain spaces!";
            return false;
        }

        if (!password.Any(char.IsLetter) || !password.Any(char.IsDigit))
        {
            message = "Password must contain letters and numbers!";
            return false;
        }

        if (password != confirmpw)
        {
            message = "Passwords do not match!";
            return false;
        }

        message = "Password is valid!";
        return true;
    }
}
