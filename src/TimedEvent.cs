/*
 * Reads an event's type and its start and end times from a parsed JSON hashtable once, in the
 * constructor, and exposes them read-only.
 */
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// One timed event: its kind and the dates it runs between (local time, "MM/dd/yyyy h:mm:ss tt").
/// </summary>
public class TimedEvent
{
    private const string JSON_KEY_TYPE = "Type";
    private const string JSON_KEY_START_DATE = "StartDate";
    private const string JSON_KEY_END_DATE = "EndDate";
    private const string DATE_FORMAT = "MM/dd/yyyy h:mm:ss tt";

    private eTimedEvent m_Type;
    private DateTime m_StartDate;
    private DateTime m_EndDate;

    public TimedEvent(Hashtable data)
    {
        // A missing key makes the indexer return null, and this line then throws. The type comes
        // from the string through eTimedEvent's conversion.
        m_Type = data[JSON_KEY_TYPE].ToString();
        // ParseExact throws a FormatException for any text that does not match DATE_FORMAT, and
        // the result's Kind is Unspecified.
        m_StartDate = DateTime.ParseExact(data[JSON_KEY_START_DATE].ToString(), DATE_FORMAT, CultureInfo.InvariantCulture);
        m_EndDate = DateTime.ParseExact(data[JSON_KEY_END_DATE].ToString(), DATE_FORMAT, CultureInfo.InvariantCulture);
    }

    public eTimedEvent Type { get { return m_Type; } }
    public DateTime StartDate { get { return m_StartDate; } }
    public DateTime EndDate { get { return m_EndDate; } }
}
