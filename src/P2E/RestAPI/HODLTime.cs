/*
 * Shows the game timer's seconds as minutes and two-digit seconds, e.g. 125 becomes 2:05. The
 * label changes only when OnTimeChanged fires, and OnDestroy detaches it from the static event.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class HODLTime : MonoBehaviour
{
	private TMPro.TextMeshProUGUI Label;
    // Start is called before the first frame update
    void Start()
    {
		Label = GetComponent<TextMeshProUGUI>();

		HODLGameTimer.OnTimeChanged -= HODLGameTimer_OnTimeChanged;
		HODLGameTimer.OnTimeChanged += HODLGameTimer_OnTimeChanged;
	}

	private void HODLGameTimer_OnTimeChanged(int time)
	{
		int minutes = time/60;
		int seconds = time % 60;
		Label.text = string.Format("{0}:{1:00}", minutes, seconds);
	}

	private void OnDestroy()
	{
		HODLGameTimer.OnTimeChanged -= HODLGameTimer_OnTimeChanged;
	}
}
