using UnityEngine;

// The run's clock: counts the seconds since the run started (this component enabled) and reports each new second.
public class HODLGameTimer : MonoBehaviour
{
    public static event System.Action<int> OnTimeChanged;

    float elapsed;
    int seconds;

    private void OnEnable()
    {
        elapsed = 0;
        seconds = 0;
        OnTimeChanged?.Invoke(seconds);
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if ((int)elapsed != seconds)
        {
            seconds = (int)elapsed;
            OnTimeChanged?.Invoke(seconds);
        }
    }
}
