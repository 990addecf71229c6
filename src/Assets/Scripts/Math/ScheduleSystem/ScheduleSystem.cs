using System;
using System.Collections.Generic;
using UnityEngine;


public class ScheduleSystem : MonoBehaviour
{
    public List<SheduledEvent> TimedEvents = new List<SheduledEvent>();
    public bool EvaluateOnStart = true;
    public float EvaluateIntervalSeconds = 60f;

    private float _timer;

    // Start is called before the first frame update
    void Start()
    {
        if (EvaluateOnStart) Evaluate();
    }

    // Update is called once per frame
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= EvaluateIntervalSeconds)
        {
            _timer = 0f;
            Evaluate();
        }
    }

    public void Evaluate()
    {
        DateTime now = DateTime.Now;

        foreach (var evt in TimedEvents)
        {
            bool insideNow = IsInsideEvent(evt, now);

            if (insideNow && !evt.IsInside)
            {
                evt.IsInside = true;
                evt.OnInside?.Invoke();
            }
            else if (!insideNow && evt.IsInside)
            {
                evt.IsInside = false;
                evt.OnOutside?.Invoke();
            }
        }
    }

    private bool IsInsideEvent(SheduledEvent evt, DateTime now)
    {
        // --- Date constraints ---
        if (evt.Year != 0 && evt.Year != now.Year)
            return false;

        if (evt.Month != 0 && evt.Month != now.Month)
            return false;

        if (evt.UseDayOfWeek)
        {
            if (now.DayOfWeek != evt.DayOfWeek)
                return false;
        }
        else
        {
            if (evt.DayOfMonth != 0 && now.Day != evt.DayOfMonth)
                return false;
        }

        // --- Time window ---
        DateTime start = new DateTime(now.Year, now.Month, now.Day,
                                      evt.StartHour, evt.StartMinute, 0);
        DateTime end = new DateTime(now.Year, now.Month, now.Day,
                                    evt.EndHour, evt.EndMinute, 0);

        // --- Handle multi-day duration ---
        if (evt.DurationDays > 0)
        {
            end = end.AddDays(evt.DurationDays);
        }

        // If end is before start on the same day (e.g. 22:00 -> 02:00), treat as overnight
        if (end <= start)
        {
            end = end.AddDays(1);
            if (now < start) { start = start.AddDays(-1); end = end.AddDays(-1); }
        }

        return now >= start && now <= end;
    }
}
