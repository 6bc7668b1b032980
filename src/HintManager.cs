using UnityEngine;
using System.Collections.Generic;
using TelraTia.GUIControl;
using TelraTia.CyteTec;
using PocketPonies.Challenge;

/// <summary>
/// A manager for the hints displayed on the screen.
/// </summary>
public class HintManager : SingletonComponent<HintManager>
{
    /// <summary>
    /// Layer where all the GUI will be set. It's hardcoded here, this probably
    /// should be set as an asset reference.
    /// </summary>
    public const string GUI_LAYER = "GUI";

   /// <summary>
    /// Relative path to the hint's prefabs folder. 
    /// </summary>
    private const string HINT_PREFAB_PATH = "Prefabs/Common/Hints/{0}";

    /// <summary>
    /// Action to execute when a hint animation is done. Reset every time a new
    /// hint animation starts.
    /// </summary>
    private System.Action m_OnHintDone = null;

    /// <summary>
    /// Prefabs of the hints. The prefabs will be dynamically instantiated when
    /// needed to save resources.
    /// </summary>
    private Dictionary<System.Type, List<Hint>> m_Hints = new Dictionary<System.Type, List<Hint>>();

    /// <summary>
    /// Initial position where every hint will be instantiated.
    /// </summary>
    protected readonly Vector3 HINT_OFFSCREEN_POSITION = new Vector3(0, -800, -8000);

    /// <summary>
    /// Used to start an intro with a Delay. ID's are the ones used usually to
    /// stop the hint.
    /// </summary>
    private Dictionary<string, Timer> m_StartDelayTimers = new Dictionary<string, Timer>();

    /// <summary>
    /// Update the internal timers.
    /// </summary>
    private void Update()
    {
        // Ticks the start delay timers; only ripple hints use them.
        foreach (Timer timer in m_StartDelayTimers.Values)
        {
            timer.Update();
        }
    }

    /// <summary>
    /// Sends a ripple hint to an specific position on the screen.
    /// </summary>
    /// <param name="ID">ID of the hint. Useful to update the position while
    /// highlighting, or to stop the hint when needed.</param>
    /// <param name="position">World position of the hint. If we're using GUI
    /// layer to display it then this position will be projected to the GUI.
    /// </param>
    /// <param name="numberRepetitions">How many times it has to be played. Use
    /// -1 to infinite.</param>
    /// <param name="delay">Delay between animations.</param>
    /// <param name="onHintDone">Action to execute when the hint is done, 
    /// if not looping.</param>
    /// <param name="layer">Layer name where the hint will be displayed.</param>
    public void PlayRippleHint(string ID, Vector3 position, int numberRepetitions = 1, float delay = 5.0f, System.Action onHintDone = null, string layer = GUI_LAYER, float startDelay = 0.0f, float zDepth = float.MinValue)
    {
        // Only one completion callback is held; a new hint of any kind replaces the earlier one.
        m_OnHintDone = onHintDone;

        if (m_StartDelayTimers.ContainsKey(ID))
        {
            // A repeat ID replaces its timer rather than adding a second one.
            m_StartDelayTimers[ID] = new Timer(startDelay, false);
        }
        else
        {
            m_StartDelayTimers.Add(ID, new Timer(startDelay, false));
        }

        // The hint is taken from the pool only when the delay ends, so a free one is picked then.
        m_StartDelayTimers[ID].m_OnDone = delegate
        {
            RippleHint hint = GetHint(typeof(RippleHint)) as RippleHint;
            if (null != hint)
            {
                hint.InitHint(
                    ID,
                    position,
                    numberRepetitions,
                    delay,
                    OnHintDone,
                    layer,
                    zDepth);

                hint.PlayHint();
            }
            else
            {
                // With no prefab the callback still runs, so callers waiting on it are not left
                // hanging.
                OnHintDone();
            }
        };

        m_StartDelayTimers[ID].Start(startDelay);
    }

    /// <summary>
    /// Send a Tap and Hold hint to an especific position on the screen.
    /// </summary>
    /// <param name="ID">Hint ID. Useful for updating the position while
    /// highlighting, or to stop the hint when needed.</param>
    /// <param name="position">World position of the hint. If we're using the
    /// GUI layer to display it, then this position will be projected to the
    /// GUI.</param>
    /// <param name="numberRepetitions">How many times the hint has to be
    /// played. Use -1 to infinite.</param>
    /// <param name="delay">Delay between animations.</param>
    /// <param name="onHintDone">Action to execute when the hint is done,
    /// if not looping.</param>
    /// <param name="layer">Layer where the hint will be displayed. Needs to
    /// have a CurveParams attached to it.</param>
    public void PlayTapHoldHint(string ID, Vector3 position, int numberRepetitions = 1, float delay = 1.0f, System.Action onHintDone = null, string layer = GUI_LAYER)
    {
        // Overwrites any pending callback from another hint, which will then never fire.
        m_OnHintDone = onHintDone;

        TapHoldHint hint = GetHint(typeof(TapHoldHint)) as TapHoldHint;
        if (null != hint)
        {
            hint.InitHint(
                ID,
                position,
                numberRepetitions,
                delay,
                OnHintDone,
                layer);

            hint.PlayHint();
        }
        else
        {
            OnHintDone();
        }
    }

    /// <summary>
    /// Send a Drag hint to an especific position on the screen.
    /// </summary>
    /// <param name="ID">Hint ID. Useful for updating the position while
    /// highlighting, or to stop the hint when needed.</param>
    /// <param name="startPosition">Initial position of the Drag.</param>
    /// <param name="endPosition">End position of the Drag.</param>
    /// <param name="numberRepetitions">How many times the hint has to be
    /// played. Use -1 to infinite.</param>
    /// <param name="delay">Delay between animations.</param>
    /// <param name="onHintDone">Action to execute when the hint is done,
    /// it it's not looping.</param>
    /// <param name="layer">Layer where the hint will be displayed. Needs to 
    /// have a CurveParams attached to it.</param>
    public void PlayDragHint(string ID, Vector3 startPosition, Vector3 endPosition, int numberRepetitions = 1, float delay = 1.0f, System.Action onHintDone = null, string layer = GUI_LAYER)
    {
        m_OnHintDone = onHintDone;

        DragHint hint = GetHint(typeof(DragHint)) as DragHint;
        if (null != hint)
        {
            hint.InitHint(
                ID,
                startPosition,
                endPosition,
                numberRepetitions,
                delay,
                OnHintDone,
                layer);

            hint.PlayHint();
        }
        else
        {
            OnHintDone();
        }
    }

    /// <summary>
    /// Send an Aim hint to an especific position on the screen.
    /// </summary>
    /// <param name="ID">Hint ID. Useful for updating the position while
    /// highlighting, or to stop the hint when needed.</param>
    /// <param name="aimStartPos">Initial position of the aiming.</param>
    /// <param name="aimingGuide">Aiming guide. It will use its position and
    /// angle to send it to the hint.</param>
    /// <param name="numberRepetitions">How many times the hint has to be
    /// played. Use -1 to infinite.</param>
    /// <param name="delay">Delay between animations.</param>
    /// <param name="onHintDone">Action to execute when the hint is done, if
    /// it's not looping.</param>
    /// <param name="layer">Layer where the hint will be displayed. Needs to
    /// have a CurveParams attached to it.</param>
    public void PlayAimHint(string ID, Vector3 aimStartPos, AimingGuide aimingGuide, int numberRepetitions = 1, float delay = 2.0f, System.Action onHintDone = null, string layer = GUI_LAYER)
    {
        m_OnHintDone = onHintDone;

        AimHint hint = GetHint(typeof(AimHint)) as AimHint;
        if (null != hint)
        {
            hint.InitHint(
                ID,
                aimStartPos,
                aimingGuide,
                numberRepetitions,
                delay,
                OnHintDone,
                layer);

            hint.PlayHint();
        }
        else
        {
            OnHintDone();

        }
    }

    /// <summary>
    /// Sends a circle hint to an specific position on the screen.
    /// </summary>
    /// <param name="ID">Hint ID. Useful for updating if it's still playing.
    /// </param>
    /// <param name="originPosition">World position of the hint.
    /// Will be projected to the GUI layer.</param>
    /// <param name="delayTime">Amount of time to freeze before closing, when
    /// first target is reached.</param>
    /// <param name="onHintDone">Action to execute when the hint is done, if
    /// it's not looping.</param>
    /// <param name="transitionTime">Amount of time to transition between
    /// origin radius and target radius.</param>
    /// <param name="layer">Layer where the hint will be displayed. Needs to
    /// have a CurveParams attached to it.</param>
    /// <param name="onFirstCircleClosed">Action to execute when first circle 
    /// is closed (in the case where a second circle will be shown)</param>
    public void PlayCircleHint(string ID, Vector3 originPosition, float targetRadius, float delayTime, Vector3 secondOriginPos = default(Vector3), float secondtargetRad = 0.0f, float secondDelayTime = 0.0f, System.Action onHintDone = null, float transitionTime = 1.0f, string layer = GUI_LAYER, System.Action onFirstCircleClosed = null)
    {
        // Like the other Play methods this one stores onHintDone; the hint gets the shared
        // OnHintDone, which runs it when the hint ends.
        m_OnHintDone = onHintDone;
        CircleHint hint = GetHint(typeof(CircleHint)) as CircleHint;
        if (null != hint)
        {
            hint.InitHint(
                ID,
                originPosition,
                targetRadius,
                delayTime,
                secondOriginPos,
                secondtargetRad,
                secondDelayTime,
                OnHintDone,
                transitionTime,
                layer,
                onFirstCircleClosed);

            hint.PlayHint();
        }
        else
        {
            OnHintDone();
        }
    }

    /// <summary>
    /// Sends a circle hint to an specific position on the screen.
    /// </summary>
    /// <param name="ID">Hint ID. Useful for updating if it's still playing.
    /// </param>
    /// <param name="originPosition">World position of the hint.
    /// Will be projected to the GUI layer.</param>
    /// <param name="targetRadius">Target radius of the circle.</param>
    /// <param name="delayTime">Amount of time to freeze before closing, when
    /// target is reached.</param>
    /// <param name="onHintDone">Action to execute when the hint is done, if
    /// it's not looping.</param>
    /// <param name="layer">Layer where the hint will be displayed. Needs to
    /// have a CurveParams attached to it.</param>
    /// <param name="onFirstCircleClosed">Action to execute when first circle 
    /// is complete and closed (in the case where a second circle will be shown)
    ///</param>
    public void PlayCircleHint(string ID, Vector3 originPosition, float targetRadius, float delayTime = 0.0f, System.Action onHintDone = null, string layer = GUI_LAYER, System.Action onFirstCircleClosed = null)
    {
        CircleHint hint = GetHint(typeof(CircleHint)) as CircleHint;
        if (null != hint)
        {
            // This overload gives onHintDone straight to the hint, while the fallback still fires
            // the shared stored callback.
            hint.InitHint(
                ID,
                originPosition,
                targetRadius,
                delayTime,
                onHintDone,
                layer,
                onFirstCircleClosed);

            hint.PlayHint();
        }
        else
        {
            OnHintDone();
        }
    }

    /// <summary>
    /// Plays a 2nd circle, work in conjunction with a 1st circle.
    /// </summary>
    /// <param name="ID">ID of the circle, must be a currently playing circle.</param>
    /// <param name="delayTime">Time before the 2nd circle shrinks.</param>
    /// <param name="onSecondCircleClosed">Function to run at the end of 2nd circle.</param>
    /// <param name="layer">Layer.</param>
    public void Play2ndCircleHint(string ID, Vector3 secondPosition, float secondRadius, float delayTime, System.Action onSecondCircleClosed = null, string layer = GUI_LAYER)
    {
        // save first circle info somewhere
        CircleHint firstCircle = null;
        if (m_Hints.ContainsKey(typeof(CircleHint)))
        {

            foreach (Hint hint in m_Hints[typeof(CircleHint)])
            {
                // Only a circle that is playing under the same ID can take a second circle.
                if (hint.IsPlayingHint && hint.HintID == ID)
                {
                    firstCircle = hint as CircleHint;
                    break;
                }
            }
        }
        if (null != firstCircle)
        {
            firstCircle.Init2ndHint(ID, secondPosition, secondRadius, delayTime, onSecondCircleClosed, layer);
            firstCircle.PlayHint();
        }
        else
        {
            OnHintDone();
        }
    }

    /// <summary>
    /// Stops the hint with the given ID.
    /// </summary>
    /// <param name="ID">ID of hint to stop.</param>
    public void StopHint(string ID)
    {
        // Cancels a pending delayed start, clearing the callback first so Stop cannot run it.
        if (m_StartDelayTimers.ContainsKey(ID))
        {
            m_StartDelayTimers[ID].m_OnDone = null;
            m_StartDelayTimers[ID].Stop();
            m_StartDelayTimers.Remove(ID);
        }

        var types = m_Hints.Keys;
        foreach (var type in types)
        {
            foreach (var hint in m_Hints[type])
            {
                // Only the first hint with a matching ID is stopped; the method then returns
                // without firing the shared callback.
                if (string.Compare(ID, hint.HintID) == 0)
                {
                    hint.ForceStopHint();
                    return;
                }
            }
        }

        // Reached only when no pooled hint has this ID.
        OnHintDone();
    }

    /// <summary>
    /// Stops all the hints.
    /// </summary>
    public void StopAllHints()
    {
        var types = m_Hints.Keys;
        foreach (var type in types)
        {
            foreach (var hint in m_Hints[type])
            {
                if (hint.IsPlayingHint)
                {
                    hint.ForceStopHint();
                }
            }
        }
        // Fires the pending callback once after all hints are stopped, before the delayed starts
        // are dropped.
        OnHintDone();
        foreach (Timer timer in m_StartDelayTimers.Values)
        {
            // Callbacks are cleared before Stop so no delayed hint starts while clearing.
            timer.m_OnDone = null;
            timer.Stop();
        }
        m_StartDelayTimers.Clear();
    }

    /// <summary>
    /// Updates the position of a hint, with the ID sent.
    /// </summary>
    /// <param name="ID">Hint ID.</param>
    /// <param name="newPosition">New position, in world position.</param>
    public void UpdateHintPosition(string ID, Vector3 newPosition, bool useDefaultHintZDepth = true)
    {
        var types = m_Hints.Keys;
        foreach (var type in types)
        {
            foreach (var hint in m_Hints[type])
            {
                if (string.Compare(ID, hint.HintID) == 0)
                {
                    if (useDefaultHintZDepth)
                    {
                        // Fixed default depth for hints; pass false to keep the z of newPosition.
                        newPosition.z = -490.1f;
                    }
                    hint.transform.position = newPosition;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Load all the prefabs for Hints. Useful to preload all the assets in one
    /// go.
    /// </summary>
    public void LoadPrefabs()
    {
        // Each call builds one instance if none is free, so every pool holds at least one hint
        // after a successful load.
        GetHint(typeof(DragHint));
        GetHint(typeof(RippleHint));
        GetHint(typeof(TapHoldHint));
        GetHint(typeof(AimHint));
        GetHint(typeof(CircleHint));
    }

    /// <summary>
    /// Returns a hint of the given type.
    /// </summary>
    /// <param name="type">Type of hint to retrieve.</param>
    /// <returns>Hint of the given type.</returns>
    private Hint GetHint(System.Type type)
    {
        // Pools hints by type and reuses any that is not playing before loading a new one.
        if (!m_Hints.ContainsKey(type))
        {
            m_Hints.Add(type, new List<Hint>());
        }

        for (int i = 0; i < m_Hints[type].Count; i++)
        {
            if (!m_Hints[type][i].IsPlayingHint)
            {
                return m_Hints[type][i];
            }
        }

        // The prefab is found by the type name, so each prefab must be named after its hint class.
        Object prefab = Resources.Load(string.Format(HINT_PREFAB_PATH, type.ToString()));

        if (null != prefab)
        {
            Hint hint =
                Instantiate((GameObject)prefab).GetComponent(typeof(Hint)) as Hint;
            hint.transform.parent = transform;
            // New hints start off screen under this manager until they are played.
            hint.transform.position = HINT_OFFSCREEN_POSITION;
            m_Hints[type].Add(hint);
            var animators = hint.GetComponentsInChildren<PelviMex>(true);
            for (int i = 0; i < animators.Length; i++)
            {
                // Animators are stopped from autoplaying so the hint only animates when played.
                animators[i].PlayAutomatically = false;
            }
            return hint;
        }
        return null;
    }

    /// <summary>
    /// Executes the pending hint done action.
    /// </summary>
    private void OnHintDone()
    {
        if (null != m_OnHintDone)
        {
            // The field is cleared before the call so a callback that starts a new hint can store
            // its own.
            System.Action onDone = m_OnHintDone;
            m_OnHintDone = null;
            onDone();
        }
    }
}
