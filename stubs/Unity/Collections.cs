// Stand-in for the Unity engine (not Unity's code): Unity.Collections as far as the game uses it (the namespace and its ReadOnly attribute), written from Unity's documented behaviour.
using System;

namespace Unity.Collections
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute { }
}
