/*
 * Decides which themed special event, if any, is running now and tells listeners about it. In
 * Awake it first copies remote on/off flags into the EventData asset's events. It then scans those
 * events in list order and takes the first one that is enabled and whose date window contains the
 * current time, raising onSpecialEvent once with it. Until a match is found, or when nothing
 * matches, CurrentEvent is a disabled "Classic" placeholder. Each frame the current event's window
 * is checked again, which keeps EventDateCounter set to the time left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// For theme day events
/// </summary>
public class ClownEvents : MonoBehaviour
{
    private static ClownEvents _instance;
    public EventData EventDataConfig;
    /// <summary>
    /// Other systems read its EventName to choose the map and the achievement season to use.
    /// </summary>
    [HideInInspector] public SpecialEvent CurrentEvent;
    public static System.Action<SpecialEvent> onSpecialEvent;
    /// <summary>
    /// Time left in the current event, held as a DateTime whose ticks equal the remaining span. It
    /// is refreshed only while the current event passes EventDateChecker.
    /// </summary>
    [HideInInspector] public System.DateTime EventDateCounter;
    public static ClownEvents Instance { get { return _instance; } }

    void FireOnSpecialEvent(SpecialEvent data)
    {
        if (onSpecialEvent != null)
            onSpecialEvent(data);
    }

    //Gets "isEventSystemAvailable" (default is true)
    public bool isEventSystemAvailable
    {
        // A missing key counts as available, and the flag is stored as 1 or 0.
        get { return PlayerPrefs.GetInt("isEventSystemAvailable", 1) == 1; }
        set { PlayerPrefs.SetInt("isEventSystemAvailable", (value) ? 1 : 0); }
    }

    private void OnEnable()
    {
    }

    bool isEventCompleted = false;

    void Awake()
    {
        _instance = this;
        // Must run before CheckEvent, because EventDateChecker reads the isEnable values written
        // here.
        UpdateEventDataFromRemote();


        // Both dates are the same instant and isEnable is false, so this placeholder never passes
        // EventDateChecker.
        CurrentEvent = new SpecialEvent("Classic", "1/1/0001", "1/1/0001", false, null);
        CheckEvent();
    }

    void Update()
    {
        //Event day calculations
        EventDateChecker(CurrentEvent);
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            try
            {
                CheckEvent(www.text);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    /// <summary>
    /// Event datas only can be enable from REMOTE and at START that function must be called
    /// </summary>
    private void UpdateEventDataFromRemote()
    {
        for (int i = 0; i < EventDataConfig.Events.Count; i++)
        {
            // SingleOrDefault finds the season whose name appears inside the event name, and it
            // throws if more than one season matches. Only a setting with a non-null seasonName
            // overwrites the event's isEnable.
            SeasonSetting settings = RemoteSettingsUtility.Instance.GeneralConfig.gameConfig.clownSeasonSettings.seasons.SingleOrDefault(s => EventDataConfig.Events[i].EventName.Contains(s.seasonName));
            if (settings.seasonName != null)
                EventDataConfig.Events[i].isEnable = settings.isEventActive;
        }
    }

    private void CheckEvent(string jsonString)
    {
    }

	/// <summary>
	/// Checks whether there's an event active.
	/// </summary>
	public void CheckEvent()
	{
		foreach (var _event in EventDataConfig.Events)
		{
			if (EventDateChecker(_event))
			{
				CurrentEvent = _event;
				FireOnSpecialEvent(CurrentEvent);
				// Stopping at the first match means list order decides between overlapping events,
				// and the event fires at most once per call.
				break;
			}
		}
	}

    /// <summary>
    /// Returns true when the start is strictly before now, the end is now or later, and the event
    /// is enabled. Both date strings are parsed with System.Convert.ToDateTime on every call, using
    /// the current culture. A passing call also updates EventDateCounter.
    /// </summary>
    private bool EventDateChecker(SpecialEvent _event)
    {
        // Event ending date is after current date AND event starting date is before current date AND event is active
	    if (System.DateTime.Compare(System.Convert.ToDateTime(_event.EndDate), System.DateTime.Now) >= 0 &&
	        System.DateTime.Compare(System.Convert.ToDateTime(_event.StartDate), System.DateTime.Now) < 0 &&
	        _event.isEnable)
	    {
		    // Example: an end of 18:00 and a now of 12:00 on the same day give a 6-hour span,
		    // stored as 06:00 on 1/1/0001.
		    EventDateCounter = new System.DateTime((System.Convert.ToDateTime(_event.EndDate) - System.DateTime.Now).Ticks);
		    return true;
	    }

	    return false;
    }
}

/// <summary>
/// Asset listing the candidate events. Their order is the priority CheckEvent uses.
/// </summary>
[CreateAssetMenu(fileName = "EventData", menuName = "EventSystem/EventData")]
public class EventData : ScriptableObject
{
    public List<SpecialEvent> Events = new List<SpecialEvent>();
}
