using System.Collections.Generic;

// IXRATOR's name of the gemstone converter: its gemstones are the HODL gemstones of the wallet (see Game.csproj's aliases).
public static class IXRATORGemstoneConverter
{
    public static IXRATORGemstone ConvertToIXRATORGemstone(string key, Dictionary<string, object> data)
    {
        return HODLGemstoneConverter.ConvertToHODLGemstone(key, data);
    }
}
