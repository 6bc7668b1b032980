// Stand-in for the EllaRix analytics SDK (outside code, not rebuilt): it records each event it is given
// and logs it as one line; nothing is sent anywhere. Contexts and user properties are only held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelraTia.Telemetry
{
  public static class EllaRix
  {
    /// <summary>One recorded event: its name and parameters.</summary>
    public sealed class Event
    {
      public string Name;
      public Dictionary<string, string> Parameters;
    }

    /// <summary>The events logged so far, oldest first.</summary>
    public static readonly List<Event> Events = new List<Event>();
    /// <summary>The user properties set so far (values of Func properties as last updated).</summary>
    public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
    static readonly Dictionary<string, Func<string>> s_PropertySources = new Dictionary<string, Func<string>>();
    static readonly Stack<TelemetryContext> s_Contexts = new Stack<TelemetryContext>();
    static readonly Dictionary<string, DateTime> s_TimedEvents = new Dictionary<string, DateTime>();

    public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool ignoreWhitelist)
    {
      Events.Add(new Event { Name = eventName, Parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters) });
      UnityEngine.Debug.Log("[EllaRix] " + eventName + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
    }
    public static void LogEvent(TelemetryEvent telemetryEvent, bool ignoreWhitelist) { LogEvent(telemetryEvent.Name, telemetryEvent.Parameters, ignoreWhitelist); }
    public static void LogDebug(string typeName, Dictionary<string, string> parameters) { LogEvent(typeName, parameters, true); }
    public static void StartTimedEvent(string eventName, Dictionary<string, string> parameters, bool ignoreWhitelist) { s_TimedEvents[eventName] = DateTime.UtcNow; }
    /// <summary>Logs the event with its duration in seconds since StartTimedEvent.</summary>
    public static void EndTimedEvent(string eventName, Dictionary<string, string> parameters, bool ignoreWhitelist)
    {
      var all = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters);
      if (s_TimedEvents.TryGetValue(eventName, out DateTime start))
      {
        all["duration"] = ((int)(DateTime.UtcNow - start).TotalSeconds).ToString();
        s_TimedEvents.Remove(eventName);
      }
      LogEvent(eventName, all, ignoreWhitelist);
    }
    public static void LogError(string errorName, string message) { LogEvent(errorName, new Dictionary<string, string> { { "message", message } }, true); }
    public static void OnPageViewed() { }

    public static void LogPurchaseEvent(string productName, double price, string currency) { LogPurchase("Purchase", productName, price, currency); }
    public static void LogAppLovinIAPEvent(double price, string currencyCode, string payload, string validationToken) { LogPurchase("AppLovinIAP", null, price, currencyCode); }
    public static void LogIAPEvent(string productId, double price, string currency, string receipt, string transactionId) { LogPurchase("IAP", productId, price, currency); }
    public static void LogSwrveIAPEvent(string productId, double price, string currency, string receipt, string transactionId) { LogPurchase("SwrveIAP", productId, price, currency); }
    static void LogPurchase(string name, string product, double price, string currency)
    {
      LogEvent(name, new Dictionary<string, string> { { "product", product ?? "" }, { "price", price.ToString(System.Globalization.CultureInfo.InvariantCulture) }, { "currency", currency } }, true);
    }

    public static void StartContext(TelemetryContext telemetryContext) { s_Contexts.Push(telemetryContext); }
    public static void EndContext() { if (s_Contexts.Count > 0) s_Contexts.Pop(); }
    public static void ClearContext() { s_Contexts.Clear(); }
    public static TelemetryContext GetCurrentContext() { return s_Contexts.Count > 0 ? s_Contexts.Peek() : null; }
    /// <summary>The running contexts' names, outermost first, joined with '/'.</summary>
    public static string GetFullContext() { return string.Join("/", s_Contexts.Reverse().Select(c => c.Name)); }

    public static string GetTelemetryEventsFilePath() { return Path.Combine(UnityEngine.Application.persistentDataPath, "Telemetry", "events.json"); }
    public static int GetTotalEventCounts() { return Events.Count; }
    public static int GetTotalEventCurrentSession() { return Events.Count; }

    public static void SetUserProperty(string key, Func<string> value) { s_PropertySources[key] = value; UserProperties[key] = value(); }
    public static void SetUserProperty(string key, string value) { s_PropertySources.Remove(key); UserProperties[key] = value; }
    public static void SetUserProperties(IDictionary properties)
    {
      foreach (DictionaryEntry entry in properties) SetUserProperty(entry.Key.ToString(), entry.Value == null ? null : entry.Value.ToString());
    }
    public static void UpdateUserProperties() { foreach (var source in s_PropertySources) UserProperties[source.Key] = source.Value(); }
  }
}
