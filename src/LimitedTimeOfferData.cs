using System;
using System.Collections;
using TelraTia.JsonUtilities;

/// <summary>
/// One limited-time offer: its store bundle, the bits and gems it gives, how many minutes it runs
/// (0: no end) and its place in the chain of offers.
/// </summary>
public class LimitedTimeOfferData : IComparable<LimitedTimeOfferData>
{
    private const string KEY_ORDER = "Order";
    private const string KEY_DURATION = "Duration";
    private const string KEY_BUNDLE_ID = "BundleID";
    private const string KEY_BIT_AMOUNT = "BitAmount";
    private const string KEY_GEM_AMOUNT = "GemAmount";

    private int m_Order = 0;
    private int m_Duration = 0;
    private string m_BundleID = string.Empty;
    private int m_BitAmount = 0;
    private int m_GemAmount = 0;

    public LimitedTimeOfferData(Hashtable values)
    {
        values.TryGetValue(KEY_ORDER, ref m_Order);
        values.TryGetValue(KEY_DURATION, ref m_Duration);
        values.TryGetValue(KEY_BUNDLE_ID, ref m_BundleID);
        values.TryGetValue(KEY_BIT_AMOUNT, ref m_BitAmount);
        values.TryGetValue(KEY_GEM_AMOUNT, ref m_GemAmount);
    }

    #region Properties

    /// <summary>
    /// Minutes the offer runs; 0 means it never ends.
    /// </summary>
    public int Duration { get { return m_Duration; } }

    public string BundleID { get { return m_BundleID; } }

    public int BitAmount { get { return m_BitAmount; } }

    public int GemAmount { get { return m_GemAmount; } }

    #endregion

    /// <summary>
    /// Offers run in the order of their Order value.
    /// </summary>
    public int CompareTo(LimitedTimeOfferData other)
    {
        return m_Order.CompareTo(other.m_Order);
    }
}
