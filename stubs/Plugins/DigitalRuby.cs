// Stand-in for the third-party asset DigitalRuby Lightning Bolt (not its code): the game imports the namespace DigitalRuby and calls none of its members, so only the asset's component is declared.
namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : UnityEngine.MonoBehaviour { }
}
