/// <summary>
/// Fifteen element kinds for gameplay, with None as the zero default.
/// </summary>
public enum ElementType
{
    None,
    Physical,
    Fire,
    Light,
    Lightning,
    Dark,
    Life,
    Poison,
    Acid,
    Water,
    Ice,
    Earth,
    Wind,
    Divine,
    Chaos
}
