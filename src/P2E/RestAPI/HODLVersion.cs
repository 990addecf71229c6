/*
 * Shows the REST service's version and minor version joined by a hyphen, read again each time the
 * object is enabled.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class HODLVersion : MonoBehaviour
{
    TextMeshProUGUI Label;
    private void OnEnable()
    {
        
        Label = GetComponent<TextMeshProUGUI>();
        Label.text = HODLRestService.Instance.Version + "-" + HODLRestService.Instance.MinorVersion;
    }
}
