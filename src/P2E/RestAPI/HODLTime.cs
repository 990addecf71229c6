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

		HODLGameTimer.OnTimeChanged -= HODLController_OnTimeChanged;
		HODLGameTimer.OnTimeChanged += HODLController_OnTimeChanged;
	}

	private void HODLController_OnTimeChanged(int score)
	{
		int minutes = score/60;
		int seconds = score % 60;
		Label.text = string.Format("{0}:{1:00}", minutes, seconds);
	}

	private void OnDestroy()
	{
		HODLGameTimer.OnTimeChanged -= HODLController_OnTimeChanged;
	}
}
