/*
 * Shows the status text set through HODLRestService, with null shown as empty. Only changes made
 * after its Start appear, since it reads no initial value.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class HODLStatusText : MonoBehaviour
{
    // Start is called before the first frame update
    TextMeshProUGUI Label;
    void Start()
    {
        Label = GetComponent<TextMeshProUGUI>();
        HODLRestService.OnStatusTextChanged += HODLRestService_OnStatusTextChanged;
    }

    private void HODLRestService_OnStatusTextChanged(string obj)
    {
        Label.text = obj ?? "";
    }

    private void OnDestroy()
    {
        HODLRestService.OnStatusTextChanged -= HODLRestService_OnStatusTextChanged;
    }
}
