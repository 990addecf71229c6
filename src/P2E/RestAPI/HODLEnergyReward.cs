/*
 * Shows the Energy earned so far with at most two decimals, e.g. a score of 45000 shows 1.5.
 * Removing the handler before adding it prevents a double subscription, the first call shows the
 * current value at once, and OnDestroy detaches the handler from the static event.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class HODLEnergyReward : MonoBehaviour
{
	private TMPro.TextMeshProUGUI Label;
    // Start is called before the first frame update
    void Start()
    {
		Label = GetComponent<TextMeshProUGUI>();

		HODLController.OnScoreChanged -= HODLController_OnScoreChanged;
		HODLController.OnScoreChanged += HODLController_OnScoreChanged;
		HODLController_OnScoreChanged(HODLController.Score);
	}

	private void HODLController_OnScoreChanged(int score)
	{
		Label.text = string.Format("{0:0.##}", HODLController.EnergyEarned);
	}

	private void OnDestroy()
	{
		HODLController.OnScoreChanged -= HODLController_OnScoreChanged;
	}
}
