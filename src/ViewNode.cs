/*
 * Holds one view's definition read from a SecurityElement: its key, name, default action, back
 * behaviour, overlay offset, telemetry flag and context name, plus tables of parameters and
 * actions. The second constructor layers a derived element over a base ViewNode: it fills unset
 * attributes and merges the base's actions and parameters without overwriting. A third constructor
 * builds a node directly in code. The Add methods keep the first entry for a key and log
 * duplicates, and the Get methods return null for missing keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ViewNode 
{
    /// <summary>
    /// Used when the overlayOffset attribute is missing or does not parse.
    /// </summary>
    private const float OVERLAY_OFFSET = 1f;

    public ViewNode(SecurityElement view)
    {
        this.Parameters = new Dictionary<string, object>();
        this.Actions = new Dictionary<string, ActionNode>();
        this.Key = view.Attribute("key");
        this.Name = view.Attribute("name");
        this.DefaultAction = view.Attribute("defaultAction");
        // Only the exact string "true" enables this; a missing attribute gives false.
        this.ExitsOnBack = view.Attribute("exitsOnBack") == "true";

        // ContextName defaults to Name unless a contextName attribute overrides it.
        ContextName = Name;
        TrackTelemetry = true;

        var offsetAttr = view.Attribute("overlayOffset");
        float offset;
        // Parsed with the invariant culture, so "0.5" means the same on every device locale; e.g.
        // "abc" or a missing attribute gives 1.
        this.OverlayOffset = float.TryParse(offsetAttr, NumberStyles.Float, CultureInfo.InvariantCulture, out offset) ? offset : (float?)OVERLAY_OFFSET;

        if (view.Attribute("contextName") != null)
        {
            ContextName = view.Attribute("contextName");
        }

        if (view.Attribute("trackTelemetry") != null)
        {
            // bool.Parse accepts only true/false (case-insensitive) and throws FormatException
            // otherwise.
            this.TrackTelemetry = bool.Parse(view.Attribute("trackTelemetry"));
        }

        var parameters = view.GetElementsByTagName("parameter");
        if (parameters != null)
        {
            foreach (SecurityElement p in parameters)
            {
                this.AddParameter(p.Attribute("key"), p.ParameterValue());
            }
        }

        var actions = view.GetElementsByTagName("action");
        if (actions != null)
        {
            foreach (SecurityElement a in actions)
            {
                this.AddAction(new ActionNode(a));
            }
        }
    }

    public ViewNode(SecurityElement viewNode, ViewNode baseView) : this(viewNode)
    {
        // Derived values win and the base fills nulls. OverlayOffset and TrackTelemetry are not
        // inherited and keep the derived element's values.
        Key = Key ?? baseView.Key;
        Name = Name ?? baseView.Name;
        DefaultAction = DefaultAction ?? baseView.DefaultAction;
        // A missing or empty exitsOnBack inherits the base value; any other value follows the
        // "true" rule.
        ExitsOnBack = string.IsNullOrEmpty(viewNode.Attribute("exitsOnBack")) ? baseView.ExitsOnBack : viewNode.Attribute("exitsOnBack") == "true";
        // ContextName is still null here only when the derived element had neither contextName nor
        // name.
        ContextName = ContextName ?? baseView.ContextName;

        // Add actions that do not already exist in derived ViewNode
        foreach (var action in baseView.Actions.Values)
        {
            // The derived entries were added first, so AddAction keeps them and logs for each
            // overridden base action.
            AddAction(action);
        }

        // Add parameters that do not already exist in derived ViewNode
        foreach (var param in baseView.Parameters)
        {
            AddParameter(param.Key, param.Value);
        }
    }

    /// <summary>
    /// Unlike the element constructor, TrackTelemetry defaults to false here, and DefaultAction is
    /// left null.
    /// </summary>
    public ViewNode(string key, string name, float? overlayOffset, bool exitOnBack = false, string contextName = "", bool trackTelemetry = false)
    {
        this.Key = key;
        this.Name = name;
        this.OverlayOffset = overlayOffset;
        this.ExitsOnBack = exitOnBack;
        this.ContextName = contextName;
        this.TrackTelemetry = trackTelemetry;
        this.Parameters = new Dictionary<string, object>();
        this.Actions = new Dictionary<string, ActionNode>();
    }

    public string Key { get; set; }

    public string Name { get; set; }

    public float? OverlayOffset { get; set; }

    public string DefaultAction { get; set; }

    public bool ExitsOnBack { get; set; }

    public bool TrackTelemetry { get; set; }

    public string ContextName { get; set; }

    public Dictionary<string, object> Parameters { get; private set; }

    public Dictionary<string, ActionNode> Actions { get; private set; }

    public void AddAction(ActionNode action)
    {
        // A duplicate key keeps the existing action and only logs, so the first definition wins.
        if (!this.Actions.ContainsKey(action.Key))
        {
            this.Actions.Add(action.Key, action);
        }
        else
        {
            Debug.Log("An action with the key " + action.Key + " already exists in the view " + this.Key);
        }
    }

    public ActionNode GetAction(string actionKey)
    {
        ActionNode node = null;

        // check if there is a matching action
        if (this.Actions.ContainsKey(actionKey))
        {
            node = this.Actions[actionKey];
        }

        return node;
    }

    public void AddParameter(string parameterKey, object value)
    {
        // As with actions, the first value for a key wins and later ones are only logged.
        if (!this.Parameters.ContainsKey(parameterKey))
        {
            this.Parameters.Add(parameterKey, value);
        }
        else
        {
            Debug.Log("A parameter with the key " + parameterKey + " already exists in the action " + this.Key);
        }
    }

    public object GetParameter(string parameterKey)
    {
        object p = null;

        // check if there is a matching parameter
        if (this.Parameters.ContainsKey(parameterKey))
        {
            p = this.Parameters[parameterKey];
        }

        return p;
    }
}
