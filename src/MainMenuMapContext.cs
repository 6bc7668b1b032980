/*
 * Flow context for the main-menu map. It supplies the start state chosen in the inspector and
 * keeps the values passed to Initialize for the states to read. StartFlow stores a callback that
 * OnEndContext invokes, and the popup flag can be shared between states.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data for the sequence of execution of the MainMenuMap.
/// </summary>
public class MainMenuMapContext : FlowContext
{
    public const string MAP_CONTROLLER_KEY = "MAP_CONTROLLER_KEY";

    [SerializeField] [TypeSafeEnumAttribute(typeof(eMainMenuMapStateId))]
    [Header("Start State")]
    private string m_StartStateId;

    private System.Action m_OnDone = null;

    private Vector3 m_DiscordHintAnchor;
    private MapCameraScrollController m_MapController;

    private bool m_HasShownPopup = false;

    protected override string StartStateId
    {
        get
        {
            return m_StartStateId;
        }
    }

    public Vector3 DiscordHintAnchor
    {
        get
        {
            return m_DiscordHintAnchor;
        }
    }

    public MapCameraScrollController MapController
    {
        get
        {
            return m_MapController;
        }
    }

    public bool HasShownPopup
    {
        get { return m_HasShownPopup; }
        set { m_HasShownPopup = value; }
    }


    public override void Initialize(Dictionary<string, object> parameters)
    {
        base.Initialize(parameters);

        if (parameters != null)
        {
            // Both keys are optional; a value of the wrong type throws InvalidCastException when
            // it is unboxed or cast.
            if (parameters.ContainsKey("DISCORD_CHALLENGE_ACTIVE"))
            {
                m_DiscordHintAnchor = (Vector3)parameters["DISCORD_CHALLENGE_ACTIVE"];
            }

            if (parameters.ContainsKey(MAP_CONTROLLER_KEY))
            {
                m_MapController = (MapCameraScrollController)parameters[MAP_CONTROLLER_KEY];
            }
        }
    }

    public void StartFlow(System.Action onDone)
    {
        // Stored before the flow starts; OnEndContext is what calls it, and nothing happens there
        // if it was null.
        m_OnDone = onDone;
        base.StartFlow();
    }

    public void OnEndContext()
    {
        if (m_OnDone != null)
        {
            m_OnDone();
        }
    }
}
