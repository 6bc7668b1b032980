using System;
using System.Collections;
using System.Collections.Generic;
using PocketPonies.Utilities;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// The timed events, read from Configs/TimedEvents (a "TIMED_EVENTS" list); one runs while the game's
/// clock is between its dates.
/// </summary>
public class TimedEventManager : Singleton<TimedEventManager>
{
    private const string JSON_FILE_NAME = "TimedEvents";
    private const string JSON_KEY_TIMED_EVENTS = "TIMED_EVENTS";

    private readonly List<TimedEvent> m_TimedEvents = new List<TimedEvent>();

    /// <summary>
    /// The event of that kind running now, or null.
    /// </summary>
    public TimedEvent GetActiveEventOfType(eTimedEvent type)
    {
        DateTime now = TimeUtilities.CurrentTime;
        return m_TimedEvents.Find(timedEvent => timedEvent.Type == type && timedEvent.StartDate <= now && now < timedEvent.EndDate);
    }

    protected override void Initialize()
    {
        base.Initialize();

        JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
        jsonFile.Initialize(JSONFile.DefaultPathWithKey(JSON_FILE_NAME, true));
        ArrayList timedEvents = jsonFile.GetObjectValue(JSON_KEY_TIMED_EVENTS) as ArrayList;
        if (timedEvents != null)
        {
            foreach (Hashtable timedEvent in timedEvents)
            {
                m_TimedEvents.Add(new TimedEvent(timedEvent));
            }
        }
        Destroy(jsonFile);
    }
}
