using UnityEngine;
namespace Sollevik.Core.SollevikAttributes
{
    /// <summary>Shows the bool field as a button in the inspector; the script polls the bool (e.g. in OnDrawGizmos).</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ButtonAttribute : PropertyAttribute
    {
        public string Label { get; private set; }

        public ButtonAttribute(string label)
        {
            Label = label;
        }
    }

    /// <summary>Shows the field as read-only text in the inspector.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReadonlyTextAttribute : PropertyAttribute
    {
    }
}
