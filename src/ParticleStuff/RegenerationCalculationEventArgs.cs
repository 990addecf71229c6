/// <summary>
/// Per-second health and mana regeneration that handlers may change before FixedUpdate applies it.
/// </summary>
public class RegenerationCalculationEventArgs 
{
    public float HealthRegeneration;
    public float ManaRegeneration;
    public GameobjectData Target;
}
