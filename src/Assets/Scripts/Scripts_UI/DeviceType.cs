/*
 * Names three device layout categories: two tablet kinds and one portrait phone.
 */
namespace Essentials.UI
{
    public enum DeviceType
    {
        TABLET_43,
        PHONE_PORTRAIT,
        TABLET_169
    }
}
