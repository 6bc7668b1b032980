using System;
using System.Collections;
using System.Collections.Generic;
using PocketPonies.Utilities;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// The timed events, read from Configs/TimedEvents (a "TIMED_EVENTS" list); one runs while the game's
/// clock is between its dates. When the clock passes a running event's end, TimedEventComplete is
/// raised once, with the event's type.
/// </summary>
public class TimedEventManager : SingletonComponent<TimedEventManager>
{
    private const string JSON_FILE_NAME = "TimedEvents";
    private const string JSON_KEY_TIMED_EVENTS = "TIMED_EVENTS";

    private readonly List<TimedEvent> m_TimedEvents = new List<TimedEvent>();
    private DateTime m_LastCheckTime;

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
        DontDestroyOnLoad(gameObject);
        m_LastCheckTime = TimeUtilities.CurrentTime;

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

    private void Update()
    {
        DateTime now = TimeUtilities.CurrentTime;
        foreach (TimedEvent timedEvent in m_TimedEvents)
        {
            if (timedEvent.StartDate <= m_LastCheckTime && m_LastCheckTime < timedEvent.EndDate && timedEvent.EndDate <= now)
            {
                GameEvents.Fire(GameEvent.TimedEventComplete, this, timedEvent.Type);
            }
        }
        m_LastCheckTime = now;
    }
}
