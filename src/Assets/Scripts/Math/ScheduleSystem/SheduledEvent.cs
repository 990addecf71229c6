/*
 * Inspector-editable recurring time window: optional year, month and day filters, start and end
 * times, a span in days, and events for entering and leaving it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;


[Serializable]
public class SheduledEvent
{
    [Header("Date Constraints (optional)")]
    public int Year; // 0 = any year
    public int Month; // 0 = any month, 1-12
    [Tooltip("Use either DayOfWeek OR DayOfMonth")]
    public bool UseDayOfWeek;
    public DayOfWeek DayOfWeek; // used if UseDayOfWeek is true
    [Tooltip("1 - 31, ignored if UseDayOfWeek is true")]public int DayOfMonth; // 0 = any day

    [Header("Time Window")]
    public int StartHour;
    public int StartMinute;
    public int EndHour;
    public int EndMinute;

    [Header("Multi-day Duration (optional)")]
    public int DurationDays; // 0 = same day only

    [Header("Events")]
    public UnityEvent OnInside;
    public UnityEvent OnOutside;

    /// <summary>
    /// Runtime-only and excluded from serialization, so each session starts as outside the window.
    /// </summary>
    [NonSerialized] public bool IsInside;
}
