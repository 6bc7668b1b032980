/*
 * Holds one pony's stats, element, rarity, price and currency type, built either from an optional
 * template pony or from a serialized Hashtable. Serialize writes the raw fields under fixed keys
 * and Deserialize reads them back, changing Element and Rarity only when their keys are present.
 * Both constructors end by deriving the public Rarity from the raw rarity through
 * GetRarityEquivalency, while MysteryBoxRarity converts the raw value directly. Cost reads
 * PocketPonyDataManager's purchase mode, so the manager singleton must be reachable, and CompareTo
 * orders ponies by currency and then by stored price.
 */
using System;
using System.Collections;
using TelraTia.Extensions;
using TelraTia.JsonUtilities;

public class PocketPonyData : ISerializable, IComparable<PocketPonyData>
{
    /// <summary>
    /// Keys of the serialized table; Serialize and Deserialize must use the same strings, and
    /// RARITY_LOCALIZED_KEY holds the raw rarity, not the derived one.
    /// </summary>
    private const string HP_KEY = "HP";
    private const string POWER_KEY = "Power";
    private const string NUM_OF_PROJECTILE_KEY = "NumberOfProjectiles";
    private const string ELEMENT_KEY = "Element";
    private const string RARITY_LOCALIZED_KEY = "Rarity";
    private const string COST_KEY = "Cost";
    private const string CURRENCY_TYPE_KEY = "CurrencyType";

    /// <summary>
    /// Defaults kept when no template or serialized value replaces them: a pony built from nothing
    /// has 1 HP, 1 power, 1 projectile, no element or rarity, and costs 0.
    /// </summary>
    private eElementId m_Element = eElementId.NONE;
    private int m_HP = 1;
    private int m_Power = 1;
    private int m_NumberOfProjectiles = 1;
    private ePocketPonyRarity m_Rarity = ePocketPonyRarity.NONE;
    private ePocketPonyId m_PonyId = ePocketPonyId.NONE;
    private int m_Cost = 0;
    /// <summary>
    /// Kept as a type-name string so it can go into the serialized table; CompareTo turns it back
    /// into a Type with Type.GetType.
    /// </summary>
    private string m_CurrencyType = typeof(BitCurrency).ToString();

    /// <summary>
    /// With a template, copies the template's stats, element, rarity, cost and currency; without
    /// one, the field defaults stay.
    /// </summary>
    public PocketPonyData(ePocketPonyId ponyId,
                          PocketPonyData template = null)
    {
        m_PonyId = ponyId;

        if (template != null)
        {
            m_HP = template.HP;
            m_Power = template.Power;
            m_NumberOfProjectiles = template.NumberOfProjectiles;
            m_Element = template.Element;
            // The raw m_Rarity is copied rather than the derived Rarity, so the equivalency below
            // is applied once, to the raw value.
            m_Rarity = template.m_Rarity;
            // This goes through the Cost property, so in mystery-box purchase mode the copy gets 0
            // instead of the template's stored price.
            m_Cost = template.Cost;
            m_CurrencyType = template.CurrencyType;
        }
        // Set the rainbow rarity since the configuration source doesn't target rainbow ponies...
        if (ePocketPonyId.ALL_RAINBOW.Contains(m_PonyId))
        {
            // This runs after the template copy, so it replaces the classic counterpart's rarity
            // that a rainbow pony has just copied.
            m_Rarity = ePocketPonyRarity.RAINBOW;
        }

        // Rarity is the value the manager compares with RAINBOW and uses for stat maxima; the raw
        // value stays in m_Rarity.
        Rarity = ePocketPonyRarity.GetRarityEquivalency(m_Rarity);
    }

    /// <summary>
    /// Builds a pony from its serialized table; no rainbow override happens here, so the rarity
    /// comes only from the table or the NONE default.
    /// </summary>
    public PocketPonyData(ePocketPonyId ponyId, Hashtable serializedObject, int serializationVersion)
    {
        m_PonyId = ponyId;
        Deserialize(serializedObject, serializationVersion);
        Rarity = ePocketPonyRarity.GetRarityEquivalency(m_Rarity);
    }

    #region Properties

    public ePocketPonyId PonyId
    {
        get { return m_PonyId; }
    }

    public int HP
    {
        get { return m_HP; }
    }

    public int Power
    {
        get { return m_Power; }
    }

    public int NumberOfProjectiles
    {
        get { return m_NumberOfProjectiles; }
    }

    public eElementId Element
    {
        get { return m_Element; }
    }

    /// <summary>
    /// Set only by the constructors, so a later call to Deserialize does not refresh it.
    /// </summary>
    public ePocketPonyRarity Rarity { get; private set; }

    public eMysteryBoxType MysteryBoxRarity
    {
        // The raw rarity's Value is cast straight to a box type, with no equivalency mapping
        // applied.
        get { return (eMysteryBoxType)m_Rarity.Value; }
    }

    public int Cost
    {
        // In mystery-box purchase mode every pony reports 0; the stored m_Cost is still what
        // Serialize writes and CompareTo compares.
        get { return PocketPonyDataManager.Instance.RequiresMysteryBoxPurchase ? 0 : m_Cost; }
    }

    public string CurrencyType
    {
        get { return m_CurrencyType; }
    }

    #endregion

    #region ISerializable methods

    /// <summary>
    /// Writes raw fields only, with element and rarity as strings; the derived Rarity is not stored
    /// and is rebuilt on load.
    /// </summary>
    public Hashtable Serialize()
    {
        Hashtable table = new Hashtable();

        table.Add(HP_KEY, m_HP);
        table.Add(POWER_KEY, m_Power);
        table.Add(NUM_OF_PROJECTILE_KEY, m_NumberOfProjectiles);
        table.Add(ELEMENT_KEY, m_Element.ToString());
        table.Add(RARITY_LOCALIZED_KEY, m_Rarity.ToString());
        table.Add(COST_KEY, m_Cost);
        table.Add(CURRENCY_TYPE_KEY, m_CurrencyType);

        return table;
    }

    /// <summary>
    /// A null table leaves every field unchanged; otherwise each field is replaced only from its
    /// own key.
    /// </summary>
    public void Deserialize(Hashtable serializedObject, int serializationVersion)
    {
        if (serializedObject != null)
        {
            serializedObject.TryGetValue(HP_KEY, ref m_HP);
            serializedObject.TryGetValue(POWER_KEY, ref m_Power);
            serializedObject.TryGetValue(NUM_OF_PROJECTILE_KEY, ref m_NumberOfProjectiles);

            if (serializedObject.ContainsKey(ELEMENT_KEY))
            {
                // Element and rarity are converted back from their string form, matching the
                // ToString calls in Serialize.
                m_Element = (eElementId)serializedObject[ELEMENT_KEY].ToString();
            }

            if (serializedObject.ContainsKey(RARITY_LOCALIZED_KEY))
            {
                m_Rarity = (ePocketPonyRarity)serializedObject[RARITY_LOCALIZED_KEY].ToString();
            }

            serializedObject.TryGetValue(CURRENCY_TYPE_KEY, ref m_CurrencyType);
            serializedObject.TryGetValue(COST_KEY, ref m_Cost);
        }
    }

    #endregion

    #region IComparable methods

    /// <summary>
    /// Same currency type: compares stored prices, so 100 against 250 gives -1. Different types: a
    /// BitCurrency pony sorts first, so a BitCurrency pony at 500 comes before a GemCurrency pony
    /// at 10. Type.GetType returns null for a name it can't resolve, so two unresolvable names
    /// count as the same currency. other must not be null.
    /// </summary>
    public int CompareTo(PocketPonyData other)
    {
        Type currency = Type.GetType(m_CurrencyType);
        Type otherCurrency = Type.GetType(other.CurrencyType);

        if (currency == otherCurrency)
        {
            // Uses m_Cost rather than Cost, so the order does not collapse to all-equal when Cost
            // reports 0 in mystery-box mode.
            if (m_Cost < other.m_Cost)
                return -1;
            else if (m_Cost == other.m_Cost)
                return 0;
            else
                return 1;
        }

        if (currency == typeof(BitCurrency))
            return -1;

        return 1;
    }

    #endregion
}
