/// <summary>
/// HODL enums for difficulty, element and gemstone grading. The carat and cut members run from
/// lowest to highest, so their integer values compare in that order.
/// </summary>
public enum HODLDifficulty
{
    Free,
    Easy,
    Medium,
    Legendary
}

public enum HODLElement
{
    Fire,
    Ice,
    Wind,
    Earth,
    Thunder,
    Water,
    Light,
    Darkness
}

public enum HODLGemstoneCarat
{
    VerySmall,
    Small,
    Medium,
    Big,
    VeryBig
}

public enum HODLGemstoneClarity
{
    I,
    SI,
    VSI,
    VVSI,
    FL
}

public enum HODLGemstoneCut
{
    Poor,
    Fair,
    Good,
    VeryGood,
    Excellent
}

public enum HODLGemstoneShape
{
    Round,
    Princess,
    Trillon
}
