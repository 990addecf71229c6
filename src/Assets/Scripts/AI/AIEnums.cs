/// <summary>
/// Declares health bands, Ignore then FullLife down to NearDeath, and AI priority levels.
/// </summary>
public enum AI_HPState
{
    Ignore,
    FullLife,
    HalfLife,
    LowLife,
    NearDeath
}

public enum AI_Priority
{
    Idle,
    Searching,
    Attacking,
    Defending,
    Permanent,
    AlwaysActive,
    AlwaysInactive,
    None
}
