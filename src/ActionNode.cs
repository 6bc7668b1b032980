/*
 * Builds one flow action either from an action XML element or from explicit values, and holds its
 * view name, display flags and a parameter dictionary keyed by string. The XML constructor reads
 * every flag through ReadBool and chains to the value constructor, which creates the empty
 * dictionary. Only after that are the parameter children added through AddParameter in document
 * order, so the first occurrence of a key wins. unstackAllPopup is read only when a popup
 * attribute exists, and unstackPreviousPopup only when popup exists and unstackAllPopup is absent.
 * These tests check whether the attributes are present, not their values.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

/// <summary>
/// Flow action: the view it shows and how (loading screen, popup, reload, reposition, overlay,
/// unstacking), with its parameters; a later duplicate parameter key is logged and dropped.
/// </summary>
public class ActionNode
{
  /// <summary>
  /// Reads an &lt;action&gt; element the way FlowManager reads the global ones.
  /// </summary>
  public ActionNode(SecurityElement action)
    : this(action.Attribute("key"), action.Attribute("view"),
           ReadBool(action, "loading", false), ReadBool(action, "popup", false), ReadBool(action, "reload", false),
           ReadBool(action, "reposition", true), ReadBool(action, "overlay", true),
           action.Attribute("popup") != null && ReadBool(action, "unstackAllPopup", false),
           action.Attribute("popup") != null && action.Attribute("unstackAllPopup") == null && ReadBool(action, "unstackPreviousPopup", false))
  {
    // Runs after the chained constructor, so Parameters already exists here.
    foreach (SecurityElement parameter in action.GetElementsByTagName("parameter"))
    {
      AddParameter(parameter.Attribute("key"), parameter.ParameterValue());
    }
  }

  public ActionNode(string action, string view, bool loading, bool popup, bool reload, bool reposition, bool overlay,
                    bool unstackAllPopup, bool unstackPreviousPopup)
  {
    Key = action;
    View = view;
    Loading = loading;
    Popup = popup;
    Reload = reload;
    Reposition = reposition;
    Overlay = overlay;
    UnstackAllPopup = unstackAllPopup;
    UnstackPreviousPopup = unstackPreviousPopup;
    Parameters = new Dictionary<string, object>();
  }

  private static bool ReadBool(SecurityElement action, string attribute, bool defaultValue)
  {
    // A present attribute goes through Boolean.Parse, which accepts only true or false in any case
    // and throws FormatException otherwise; an absent one gives the default, so reposition and
    // overlay default to true.
    return action.Attribute(attribute) != null ? Boolean.Parse(action.Attribute(attribute)) : defaultValue;
  }

  #region Properties
  public string Key { get; private set; }
  public string View { get; private set; }
  public bool Loading { get; private set; }
  public bool Popup { get; private set; }
  public bool Reload { get; private set; }
  public bool Reposition { get; private set; }
  public bool Overlay { get; private set; }
  public bool UnstackAllPopup { get; private set; }
  public bool UnstackPreviousPopup { get; private set; }
  public Dictionary<string, object> Parameters { get; private set; }
  #endregion

  public void AddParameter(string parameterKey, object value)
  {
    // A duplicate key is logged with the action key and ignored, rather than throwing as
    // Dictionary.Add would.
    if (!Parameters.ContainsKey(parameterKey))
    {
      Parameters.Add(parameterKey, value);
    }
    else
    {
      Debug.Log("A parameter with the key " + parameterKey + " already exists in the action " + Key);
    }
  }
}
