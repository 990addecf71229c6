/// <summary>
/// Gameplay enums: hexagon or triangle selection, all or random item activation, item categories,
/// and the kinds of procedural ability modifier.
/// </summary>
public enum HexaSelectionType
{
    Hexagon,
    Triangle
}

public enum ItemActivationStyle
{
    All,
    Random
}

public enum ItemType
{
    Basic,
    Element,
    Modifier,
    Hexagon,
    Triangle,
    Gemstone,
    Cores,
    Coins,
    Defense,
    Spell,
    DimensionGem
}

public enum ProceduralAbilityType
{
    None,
    Area,
    Damage,
    SpellCount
}
