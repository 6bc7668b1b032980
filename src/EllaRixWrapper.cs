using TelraTia.Telemetry;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Every member forwards straight to EllaRix with the same arguments and adds no state or
/// checks, so behaviour here always matches the static service. Instance members still need the
/// singleton instance; static ones do not.
/// </summary>
[Obsolete("Use TelraTia.Telemetry.EllaRix instead.")]
public class EllaRixWrapper: SingletonComponent<EllaRixWrapper>
{
    #region Support Event Logging Without Predefined Event
    // support event logging without any predefined event here
    public static void LogEvent(string eventName, Dictionary<string, string> parameters = null, bool ignoreWhitelist = false)
    {
        EllaRix.LogEvent(eventName, parameters, ignoreWhitelist);
    }
    /// <summary>
    /// An instance method, unlike the static string overload, so callers with a TelemetryEvent must
    /// go through the singleton instance.
    /// </summary>
    public void LogEvent(TelemetryEvent telemetryEvent, bool ignoreWhitelist = false)
    {
        EllaRix.LogEvent(telemetryEvent, ignoreWhitelist);
    }
    public static void LogDebug(string typeName, Dictionary<string, string> parameters = null)
    {
        EllaRix.LogDebug(typeName, parameters);
    }
    public static void StartTimedEvent(string eventName, Dictionary<string, string> parameters = null, bool ignoreWhitelist = false)
    {
        EllaRix.StartTimedEvent(eventName, parameters, ignoreWhitelist);
    }
    public static void EndTimedEvent(string eventName, Dictionary<string, string> parameters = null, bool ignoreWhitelist = false)
    {
        EllaRix.EndTimedEvent(eventName, parameters, ignoreWhitelist);
    }

    #region Error logging
    /// <summary>
    /// Takes no parameter dictionary, unlike the event methods; only a name and a message are
    /// passed on.
    /// </summary>
    public static void LogError(string errorName, string message)
    {
        EllaRix.LogError(errorName, message);
    }
    #endregion
    #region Generic Page Event
    public static void OnPageViewed()
    {
        EllaRix.OnPageViewed();
    }
    #endregion

    #region Money Events

    public static void LogPurchaseEvent(string productName, double price, string currency)
    {
        EllaRix.LogPurchaseEvent(productName, price, currency);
    }
    /// <summary>
    /// The four purchase methods differ only in which EllaRix entry they reach; pick the
    /// one matching the store that produced the receipt or token.
    /// </summary>
    public static void LogAppLovinIAPEvent(double price, string currencyCode, string payload, string validationToken)
    {
        EllaRix.LogAppLovinIAPEvent(price, currencyCode, payload, validationToken);
    }
    public static void LogIAPEvent(string productId, double price, string currency, string receipt, string transactionId)
    {
        EllaRix.LogIAPEvent(productId, price, currency, receipt, transactionId);
    }
    public static void LogSwrveIAPEvent(string productId, double price, string currency, string receipt, string transactionId)
    {
        EllaRix.LogSwrveIAPEvent(productId, price, currency, receipt, transactionId);
    }

    #endregion

    #region Support Telemetry Context to Distinguish between segments

    /// <summary>
    /// Contexts are forwarded as given; pair each StartContext with EndContext, or use ClearContext
    /// to drop all running contexts at once.
    /// </summary>
    public void StartContext(TelemetryContext telemetryContext)
    {
        EllaRix.StartContext(telemetryContext);
    }

    /// <summary>
    /// Ends current running telemetry context
    /// </summary>
    public void EndContext()
    {
        EllaRix.EndContext();
    }

    /// <summary>
    /// Clears all running telemetry contexts
    /// </summary>
    public void ClearContext()
    {
        EllaRix.ClearContext();
    }

    public TelemetryContext GetCurrentContext()
    {
       return EllaRix.GetCurrentContext();
    }

    public string GetFullContext()
    {
       return EllaRix.GetFullContext();
    }
    #endregion

    #region Get Telemetry File Path
    /// <summary>
    /// These three read-only queries come from the current service, so counts reflect its state
    /// rather than anything held here.
    /// </summary>
    public static string GetTelemetryEventsFilePath()
    {
        return EllaRix.GetTelemetryEventsFilePath();
    }

    public static int GetTotalEventCounts()
    {
        return EllaRix.GetTotalEventCounts();
    }

    public static int GetTotalEventCurrentSession()
    {
        return EllaRix.GetTotalEventCurrentSession();
    }
    #endregion

    #region Support Telemetry User Properties

    /// <summary>
    /// The Func overload passes a delegate rather than a fixed string, leaving when it is evaluated
    /// to the service.
    /// </summary>
    public void SetUserProperty(string key, Func<string> value)
    {
        EllaRix.SetUserProperty(key, value);
    }

    public void SetUserProperty(string key, string value)
    {
        EllaRix.SetUserProperty(key, value);
    }
   
    public void SetUserProperties(IDictionary properties)
    {
        EllaRix.SetUserProperties(properties);
    }
    /// <summary>
    /// Refresh User Properties
    /// </summary>
    public void UpdateUserProperties()
    {
        EllaRix.UpdateUserProperties();
    }
    #endregion


    #endregion
}
