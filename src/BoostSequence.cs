/*
 * Plays the boost purchase animation. InitSquence spawns a copy of the purchased object near the
 * overlay depth and tints its particles. StartSequence then grows the copy to scale 2 and slides
 * it to world x,y 0, pauses, and pulses its scale along a curve. The copy is destroyed when the
 * sequence completes. Each step starts the next through a StartSequenceTimer callback. BoostType
 * must be set before InitSquence, because the particle tint is looked up from it.
 */
using TelraTia.CyteTec;
using System.Collections.Generic;
using UnityEngine;

public class BoostSequence : PurchaseSequence {

    protected const float BOOST_SCALE_UP_SIZE = 2.0f;
    protected const float BOOST_MOVE_SCALE_TIME = 0.5f;
    protected const float BOOST_BURST_SCALE_MIN_RATIO = 0.8f;
    protected const float BOOST_BURST_SCALE_MAX_RATIO = 1.5f;
    protected const float BOOST_BURST_TIME = 1f;
    protected const float DELAY_TIME = 0.8f;

    private const string PURCHASE_SFX = "MLPPP_BP_BoostPurchase";
    protected const int LAYER = 8;

    public eBoostType BoostType {
        get {
            return m_BoostType;
        }
        set {
            m_BoostType = value;
        }
    }

    [SerializeField] private List<ParticleSystem> m_ColouredParticles = new List<ParticleSystem>();
    [SerializeField] protected AnimationCurve m_BoostBurstCurve = null;

    /// <summary>
    /// Stays NONE until the BoostType setter runs.
    /// </summary>
    protected eBoostType m_BoostType = eBoostType.NONE;
    /// <summary>
    /// Start and end of the slide, captured when the scale-up begins.
    /// </summary>
    protected Vector3 m_BoostStartPos = Vector3.zero;
    protected Vector3 m_BoostEndPos = Vector3.zero;

    public override void InitSquence(Transform target, float overlayDepth, System.Action onDone, GameObject purchaseObject) {
        base.InitSquence(target, overlayDepth, onDone, purchaseObject);
        Vector3 spawnPos = purchaseObject.transform.position;
        // The z is fixed relative to overlayDepth, so the copy sits at the same depth whatever z
        // the source object had.
        spawnPos.z = overlayDepth + -5f;
        // The copy is parented under this sequence and is the object every later step moves; the
        // source object is left untouched.
        m_PurchaseObject = Instantiate(purchaseObject, spawnPos, purchaseObject.transform.rotation, transform);

        PelviMex pelviMex = m_PurchaseObject.GetComponent<PelviMex>();
        // Objects with a PelviMex are shown through it and start their default animation; any
        // other object is simply activated.
        if (pelviMex != null) {
            pelviMex.ToggleRoot(true);
            pelviMex.PlayDefaultAnimation();
        } else {
            m_PurchaseObject.SetActive(true);
        }

        // Passing true includes inactive children, so parts hidden at this moment also get the
        // layer.
        Transform[] children = m_PurchaseObject.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; ++i) {
            children[i].gameObject.layer = LAYER;//Game Objects
        }

        for (int i = 0; i < m_ColouredParticles.Count; ++i) {
            // MinMaxGradient is a struct, so the edited copy must be assigned back to startColor
            // for the new colour to apply.
            ParticleSystem.MainModule main = m_ColouredParticles[i].main;
            ParticleSystem.MinMaxGradient colour = main.startColor;
            colour.color = eBoostType.BOOST_TEXT_COLOURS[m_BoostType];
            main.startColor = colour;
        }
    }

    public override void StartSequence() {
        ScaleBoost();
        AudioManager.Instance.PlaySFX(PURCHASE_SFX);
    }

    protected virtual void ScaleBoost() {
        // Scales from whatever the copy had on spawn up to a uniform 2.
        m_PurchaseObjectMinScale = m_PurchaseObject.transform.localScale;
        m_PurchaseObjectMaxScale = Vector3.one * BOOST_SCALE_UP_SIZE;
        m_BoostStartPos = m_PurchaseObject.transform.position;
        m_BoostEndPos = Vector3.zero;
        m_BoostEndPos.z = m_BoostStartPos.z; //using the current position of the boost as it is already centered with the button
        // Runs for 0.5 s with QuadOut easing, then hands over to StartDelay.
        StartSequenceTimer(BOOST_MOVE_SCALE_TIME, StartDelay, UpdateBoostPosScale, InterpolateValue.EaseType.QuadOut);
    }

    protected virtual void StartDelay() {
        // A 0.8 s hold with no per-frame update before the burst.
        StartSequenceTimer(DELAY_TIME, StartBurst);
    }

    protected override void StartBurst() {
        // With scale 2 after the scale-up, the pulse runs between 1.6 and 2.4, which is 0.8 to 1.2
        // times the current size.
        m_PurchaseObjectMinScale = m_PurchaseObject.transform.localScale * BOOST_BURST_SCALE_MIN_RATIO;
        m_PurchaseObjectMaxScale = m_PurchaseObjectMinScale * BOOST_BURST_SCALE_MAX_RATIO;
        // The base burst only starts after the 1 s curve pulse finishes.
        StartSequenceTimer(BOOST_BURST_TIME, base.StartBurst, UpdateBoostScaleWithCurve);
    }

    protected virtual void UpdateBoostPosScale() {
        // One eased value drives both scale and position, so the copy reaches full size exactly as
        // it arrives.
        float evaledTime = InterpolateValue.GetValue(m_CurrentEaseType, m_SequenceTimer.Ratio, 1, 0);
        m_PurchaseObject.transform.localScale = Vector3.Lerp(m_PurchaseObjectMinScale, m_PurchaseObjectMaxScale, evaledTime);
        m_PurchaseObject.transform.position = Vector3.Lerp(m_BoostStartPos, m_BoostEndPos, evaledTime);
    }

    protected virtual void UpdateBoostScaleWithCurve() {
        // Vector3.Lerp clamps its t, so curve keys outside 0..1 cannot push the scale past the min
        // or max.
        m_PurchaseObject.transform.localScale = Vector3.Lerp(m_PurchaseObjectMinScale, m_PurchaseObjectMaxScale, m_BoostBurstCurve.Evaluate(m_SequenceTimer.Ratio));
    }

    protected override void SequenceComplete() {
        // Removes the copy made in InitSquence before the base completion logic runs.
        Destroy(m_PurchaseObject);
        base.SequenceComplete();
    }
}
