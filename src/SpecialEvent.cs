using System;
using UnityEngine;

/// <summary>
/// A theme-day event; the dates are parsed with Convert.ToDateTime, so they follow the current
/// culture's format.
/// </summary>
[Serializable]
public class SpecialEvent
{
    public string EventName;
    public string StartDate;
    public string EndDate;
    public bool isEnable;
    public Sprite eventFlyer;

    public SpecialEvent(string eventName, string startDate, string endDate, bool isEnable, Sprite eventFlyer)
    {
        EventName = eventName;
        StartDate = startDate;
        EndDate = endDate;
        this.isEnable = isEnable;
        this.eventFlyer = eventFlyer;
    }
}

/// <summary>
/// Remote switch for the events whose name contains seasonName.
/// </summary>
[Serializable]
public struct SeasonSetting
{
    public string seasonName;
    public bool isEventActive;
}
