using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Polls the wall clock every EvaluateIntervalSeconds. It fires OnInside or OnOutside only when an
/// event's state changes.
/// </summary>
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
        // Elapsed time is only checked once per frame, so a change can be noticed up to one
        // interval late.
        if (_timer >= EvaluateIntervalSeconds)
        {
            // Reset to zero rather than reduced by the interval, so the overshoot past the
            // interval is dropped.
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

            // State changes only. IsInside starts false, so an event already active at the first
            // evaluation fires OnInside once.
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

    /// <summary>
    /// Tries every possible start day from today back DurationDays + 1 days. For example,
    /// DurationDays 2 on a Friday checks Friday, Thursday, Wednesday and Tuesday.
    /// </summary>
    private bool IsInsideEvent(SheduledEvent evt, DateTime now)
    {
        // The window may have begun on an earlier day (multi-day or overnight): its date constraints hold for the day it began.
        for (DateTime day = now.Date; day >= now.Date.AddDays(-evt.DurationDays - 1); day = day.AddDays(-1))
        {
            // --- Date constraints ---
            if (evt.Year != 0 && evt.Year != day.Year)
                continue;

            if (evt.Month != 0 && evt.Month != day.Month)
                continue;

            if (evt.UseDayOfWeek)
            {
                if (day.DayOfWeek != evt.DayOfWeek)
                    continue;
            }
            else
            {
                if (evt.DayOfMonth != 0 && day.Day != evt.DayOfMonth)
                    continue;
            }

            // --- Time window ---
            DateTime start = new DateTime(day.Year, day.Month, day.Day,
                                          evt.StartHour, evt.StartMinute, 0);
            // Start and end need hours 0-23 and minutes 0-59, or the DateTime constructor throws
            // ArgumentOutOfRangeException.
            DateTime end = new DateTime(day.Year, day.Month, day.Day,
                                        evt.EndHour, evt.EndMinute, 0);

            // --- Handle multi-day duration ---
            if (evt.DurationDays > 0)
            {
                end = end.AddDays(evt.DurationDays);
            }

            // If end is before start on the same day (e.g. 22:00 -> 02:00), treat as overnight
            if (end <= start)
            {
                // Also covers equal start and end. With DurationDays above zero the end is already
                // later than the start, so no day is added.
                end = end.AddDays(1);
            }

            // Both bounds are inclusive.
            if (now >= start && now <= end)
                return true;
        }
        return false;
    }
}
