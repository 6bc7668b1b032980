/*
 * Base state for the mystery box reveal flow. Each instance carries its own state id and the id of
 * the state that follows it, both picked from eMysterBoxRevealStateId in the inspector. When given
 * its context, it keeps a typed MysterBoxRevealContext reference for subclasses to use. On every
 * OnBegin it makes the context's shared item list match its own list of items to show.
 */
using System.Collections.Generic;
using UnityEngine;

public class MysterBoxRevealState : State
{
    // ---------------------------------------------------
    // Public Members
    // ---------------------------------------------------

    [Header("States"), TypeSafeEnum(typeof(eMysterBoxRevealStateId))]
    public string m_MysterBoxRevealStateId;

    public bool GodRays { get { return m_GodRays; } }

    // ---------------------------------------------------
    // Private / Protected Members
    // ---------------------------------------------------

    protected MysterBoxRevealContext m_MysterBoxRevealContext;

    [SerializeField, TypeSafeEnum(typeof(eMysterBoxRevealStateId))]
    protected string m_NextMysteryBoxRevealStateId;

    [Header("Active / Inactive"), SerializeField]
    private List<GameObject> m_ActiveItems;

    [SerializeField]
    private bool m_GodRays;

    // ---------------------------------------------------
    // Unity Methods
    // ---------------------------------------------------

    protected virtual void Awake()
    {
        // StateId is set here and again in AssignContext, so it holds the serialized id whichever
        // of the two runs first.
        StateId = m_MysterBoxRevealStateId;
    }

    // ---------------------------------------------------
    // Public Methods
    // ---------------------------------------------------

    public override void AssignContext(Context context)
    {
        m_CurrentContext = context;
        // The cast throws InvalidCastException if the context is not a MysterBoxRevealContext.
        m_MysterBoxRevealContext = (MysterBoxRevealContext)context;

        StateId = m_MysterBoxRevealStateId;
    }

    public override void OnBegin()
    {
        base.OnBegin();
        SetupActiveItems();
    }

    public override string GetNextStateId()
    {
        return m_NextMysteryBoxRevealStateId;
    }

    // ---------------------------------------------------
    // Protected Methods
    // ---------------------------------------------------

    protected virtual void SetupActiveItems()
    {
        // Walks the context's full item list, and an item ends active only if it also appears in
        // m_ActiveItems. For example, with AllItems A, B, C and m_ActiveItems B, only B ends
        // active. Objects in m_ActiveItems that are not in AllItems are never toggled.
        for(int t_IndexActiveItem = 0; t_IndexActiveItem < m_MysterBoxRevealContext.AllItems.Count; t_IndexActiveItem++)
        { // All items need to be disabled unless listed.
            bool t_CurrentActiveValue = m_ActiveItems.Contains(m_MysterBoxRevealContext.AllItems[t_IndexActiveItem]);

            // Skips SetActive when the object is already in the wanted state.
            if(t_CurrentActiveValue != m_MysterBoxRevealContext.AllItems[t_IndexActiveItem].activeSelf)
            {
                m_MysterBoxRevealContext.AllItems[t_IndexActiveItem].SetActive(t_CurrentActiveValue);
            }
        }
    }
}
