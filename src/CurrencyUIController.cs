/*
 * Shows one currency's balance and animates changes to it. Give and spend calls record the change
 * with PocketPonyCurrencyManager and move a target value, and Update counts the shown number
 * toward that target over TALLY_TIME seconds. Initialize must run first: it reads the current
 * funds and registers OnTallyStarted with both burst particle systems, so after a particle give
 * the count waits for the first coin to arrive. Amounts above four fly in as one capped burst,
 * while smaller ones bounce and shine as a single coin before a stacked burst releases them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PocketPonies.UI;
using PocketPonies.Overworld.Utilities;

public class CurrencyUIController : MonoBehaviour {
    private const float TALLY_TIME = 1f;
    private const int MAX_PARTICLES = 10;
    public const int MAX_OVERLAPPED_PARTICLES = 4;

    private static readonly Vector3 EXTRA_PARTICLES_OFFSET = new Vector3(0, 0, -1);

    public event Action OnTallyComplete;

    [SerializeField]
    private BoundedText m_CurrencyDisplay = null;

    [SerializeField]
    private SteeredParticles m_CurrencyStackedBurstParticles = null;

    [SerializeField]
    private SteeredParticles m_CurrencyCircleBurstParticles = null;

    [SerializeField]
    private ParticleSystem m_CurrencyExtraParticles = null;

    [SerializeField]
    private Transform m_CurrencyParticlesTarget = null;

    [SerializeField]
    private Transform m_SingleCurrencyBounceAnchor = null;

    [SerializeField]
    private BouncyScale m_SingleCurrencyBounce = null;
    
    [SerializeField]
    private MaskedShineEffect m_SingleCurrencyShine = null;

    private Vector3 m_AdjustedSpawnPos;
    private Vector3 m_AdjustedTargetPosition;
    private int m_AmountToSpawn;
    /// <summary>
    /// Target is the integer balance being counted toward, current is a float so the lerp can move
    /// fractionally, and start is where the current tally began.
    /// </summary>
    private int m_TargetCurrency = 0;
    private float m_CurrentCurrency = 0f;
    private int m_StartCurrency = 0;
    private float m_CurrentTallyTime = 0f;
    private bool m_CanUpdate = false;

    protected virtual string GIVE_CURRENCY_SFX { get { return string.Empty; } }
    protected virtual Type CurrencyType { get { return null; } }

    public Transform CurrencyParticlesTarget { get { return m_CurrencyParticlesTarget; } }

    private void Update()
    {
        if (m_CanUpdate)
        {
            m_CurrentTallyTime += Time.deltaTime;
            // Example: from 100 to 150, after 0.5 s the display reads 125.
            m_CurrentCurrency = Mathf.Lerp(m_StartCurrency, m_TargetCurrency, m_CurrentTallyTime / TALLY_TIME);
            // Ends the tally after the full second, or sooner if the lerp already landed on the
            // target. m_CanUpdate is cleared before the event, so it fires once per tally.
            if (m_CurrentTallyTime >= TALLY_TIME || m_TargetCurrency == m_CurrentCurrency)
            {
                m_CurrentCurrency = m_TargetCurrency;
                m_CanUpdate = false;
                if (OnTallyComplete != null)
                {
                    OnTallyComplete();
                }
            }
            m_CurrencyDisplay.UpdateText(((int)m_CurrentCurrency).ToString());
        }
    }

    public void Initialize()
    {   
        m_CurrencyCircleBurstParticles.Initialize(m_CurrencyParticlesTarget.position, false, OnTallyStarted);
        m_CurrencyStackedBurstParticles.Initialize(m_CurrencyParticlesTarget.position, false, OnTallyStarted);
        int amount = PocketPonyCurrencyManager.Instance.GetFundsAmount(CurrencyType);
        SetCurrencyAmount(amount);
    }
    
    public void GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, string packName, bool addCurrency = true, 
                Vector3 givePosition = default(Vector3), bool adjustPosition = true)
    {
        int amountToAdd = PocketPonyCurrencyManager.Instance.GetCurrencyAmount(packName, CurrencyType);
        GiveCurrency(giveLocation, amountToAdd, addCurrency, givePosition, adjustPosition);
    }

    public void GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amount, bool addCurrency = true, 
                Vector3 givePosition = default(Vector3), bool adjustPosition = true)
    {
        GiveCurrency(giveLocation, amount, GIVE_CURRENCY_SFX, addCurrency, givePosition, adjustPosition);
    }

    public void GiveCurrency(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amount, 
                string giveCurrencySFX, bool addCurrency = true, Vector3 givePosition = default(Vector3), bool adjustPosition = true)
    {
        if (addCurrency)
        {
            PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amount, CurrencyType);
        }
        ModifyCurrencyAmount(amount);
        GiveCurrency(amount, givePosition, adjustPosition);
        AudioManager.Instance.PlaySFX(giveCurrencySFX, false);
        // Counting is held off here and starts when a burst particle reaches the display and calls
        // OnTallyStarted.
        m_CanUpdate = false;
    }

    public void GiveCurrencyNoParticles(PocketPonyCurrencyManager.eCurrencyLocation giveLocation, int amount, bool modifyAmount = true)
    {
        // Funds are always recorded here. modifyAmount only controls whether the display target
        // moves, and the tally starts at once because no particles are involved.
        PocketPonyCurrencyManager.Instance.GiveFunds(giveLocation, amount, CurrencyType);
        if (modifyAmount)
        {
            ModifyCurrencyAmount(amount);
        }
        m_CanUpdate = true;
    }

    public void SpendCurrency(string itemPurchased, int amountSpent, int quantityOfItemPurchased, bool modifyAmount = true)
    {
        if (modifyAmount)
        {
            // Here the flag gates the manager call instead, while the display target always drops
            // by amountSpent.
            PocketPonyCurrencyManager.Instance.SpendFunds(itemPurchased, amountSpent, quantityOfItemPurchased, CurrencyType);
        }
        ModifyCurrencyAmount(-amountSpent);
        m_CanUpdate = true;
    }

    public void SetCurrencyAmount(int amount, bool tally = false)
    {
        m_TargetCurrency = amount;
        if (!tally)
        {
            m_CurrentCurrency = amount;
        }
        else
        {
            // With tally, a zero change just restarts the clock from the current shown value
            // toward the new target.
            ModifyCurrencyAmount(0);
        }
        m_CurrencyDisplay.UpdateText(m_CurrentCurrency.ToString());
        m_CanUpdate = tally;
    }

    private void ModifyCurrencyAmount(int amount)
    {
        // Deltas add to the target rather than replacing it, so two gives in a row accumulate, and
        // the new tally starts from whatever is shown at that moment.
        m_StartCurrency = (int)m_CurrentCurrency;
        m_CurrentTallyTime = 0f;
        m_TargetCurrency += amount;
    }

    private void OnTallyStarted(params object[] args)
    {
        m_CanUpdate = true;
    }
    
    private void GiveCurrency(int amount, Vector3 position, bool adjustPosition)
    {
        Vector3 spawnPosition = position;
        if (adjustPosition)
        {
            // World positions from the main camera are mapped into the GUI camera's space unless
            // the caller already passes GUI coordinates.
            spawnPosition = OverworldUtilities.MainCameraToGUICameraWorldSpace(position);
        }

        // Particles spawn one unit in front of the display, and the target is moved onto the same
        // depth so steering stays in one plane.
        spawnPosition.z = m_CurrencyDisplay.transform.position.z - 1;
        m_AdjustedTargetPosition = m_CurrencyParticlesTarget.position;
        m_AdjustedTargetPosition.z = spawnPosition.z;

        if (amount > MAX_OVERLAPPED_PARTICLES)
        {
            m_CurrencyCircleBurstParticles.SetTarget(m_AdjustedTargetPosition);
            // The particle count is capped at MAX_PARTICLES: 7 emits 7, and 25 emits 10.
            m_CurrencyCircleBurstParticles.Emit(spawnPosition, amount > MAX_PARTICLES ? MAX_PARTICLES : amount);
        }
        else
        {
            m_SingleCurrencyBounceAnchor.position = spawnPosition;
            m_SingleCurrencyBounce.Initialize();

            m_SingleCurrencyBounce.gameObject.SetActive(true);

            m_SingleCurrencyBounce.StartBounce(SingleCurrencyBounceDone);

            // Amount and spawn point are kept for SingleCurrencyShineDone, which emits the stacked
            // burst once the bounce and shine finish.
            m_AmountToSpawn = amount;
            m_AdjustedSpawnPos = spawnPosition;
        }

        // Stopping first restarts the extra effect even if a previous give is still playing.
        m_CurrencyExtraParticles.Stop();
        m_CurrencyExtraParticles.transform.position = spawnPosition + EXTRA_PARTICLES_OFFSET;
        m_CurrencyExtraParticles.Play();
    }
    
    private void SingleCurrencyBounceDone()
    {
        m_SingleCurrencyShine.Initialize(false, m_SingleCurrencyBounceAnchor);
        m_SingleCurrencyShine.gameObject.SetActive(true);
        m_SingleCurrencyShine.Play(true, 0.15f, SingleCurrencyShineDone);
    }

    private void SingleCurrencyShineDone()
    {
        m_SingleCurrencyShine.gameObject.SetActive(false);
        m_SingleCurrencyBounce.gameObject.SetActive(false);
        m_CurrencyStackedBurstParticles.SetTarget(m_AdjustedTargetPosition);
        // The stacked burst releases one particle per interval, amount times, from the saved spawn
        // point.
        m_CurrencyStackedBurstParticles.Emit(m_AdjustedSpawnPos, m_AmountToSpawn, true);
    }
}
