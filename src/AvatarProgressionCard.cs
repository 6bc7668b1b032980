/*
 * Fills a card with the current character's sprite and name, rank title, two-digit rank number, a
 * progress bar and an optional boost panel. Initialize runs from Start with no mission data, or
 * from outside with a mission's progression data. When that mission is newly completed, the card
 * shows the state from before it: one level fewer, and the previous rank if that completion
 * reached a new rank. After filling in the card, it recentres the rank label and rescales the
 * scene.
 */
using TelraTia.Extensions;
using PocketPonies.Overworld;
using TMPro;
using UnityEngine;

public class AvatarProgressionCard : MonoBehaviour
{
    private const string AVATAR_SPRITE_FORMAT = "Card{0}";
    private const string AVATAR_NAME_LOCALIZED_KEY = "NAME_{0}";

    [SerializeField]
    [Header("Avatar")]
    private AlriLix m_Avatar = null;
    [SerializeField]
    private LocalizedText m_AvatarName = null;

    [SerializeField]
    [Header("Progression")]
    private LocalizedText m_RankTitle = null;
    [SerializeField]
    private AvatarProgressBar m_ProgressBar = null;
    [SerializeField]
    [Space]
    private Transform m_RankAnchor = null;
    [SerializeField]
    private LocalizedText m_RankPrefix = null;
    [SerializeField]
    private TextMeshPro m_RankNumber = null;
    [SerializeField]
    private AlignToRenderer[] m_FeatherAlignments = null;

    [Header("Boost Panel")]
    [SerializeField]
    private AvatarBoostDisplay m_BoostDisplay = null;

    [Header("Scene Scaler")]
    [SerializeField]
    private ScaleByDeviceAspect m_Scaler = null;
    [SerializeField]
    private bool m_InitializeOnStart = true;

    public void Start()
    {
        if (m_InitializeOnStart)
        {
            Initialize(null);
        }
    }

    public void Initialize(MissionProgressionData progressionData)
    {
        string key = EnumExtensions.EnumToAssetName(Singleton<AvatarProgression>.Instance.PlayerId);
        m_Avatar.SwitchSprite(string.Format(AVATAR_SPRITE_FORMAT, key));

        m_AvatarName.SetKey(string.Format(AVATAR_NAME_LOCALIZED_KEY, Singleton<AvatarProgression>.Instance.PlayerId));

        if (m_BoostDisplay != null)
        {
            // Receives true only when no mission data was passed.
            m_BoostDisplay.Initialize(progressionData == null);
        }

        AvatarProgressionData data = Singleton<AvatarProgression>.Instance.CurrentRank;
        int numCompletedLevels = Singleton<AvatarProgression>.Instance.NumCompletedLevels;

        // Example: requirements 0, 5, 10 and a total of 5 just after the fifth mission. IsNewRank
        // is true, so the card shows 4 levels and the rank at requirement 0 instead of 5.
        if(progressionData != null && progressionData.IsNewlyCompleted)
        {
            numCompletedLevels -= 1;

            if(Singleton<AvatarProgression>.Instance.IsNewRank)
            {
                data = Singleton<AvatarProgression>.Instance.PreviousRank;
            }
        }

        m_RankTitle.SetKey(data.LocalizedNameKey);
        UpdateRankNumber(data.RankNumber);

        m_ProgressBar.Initialize(numCompletedLevels);

        if (m_Scaler != null)
        {
            m_Scaler.Resize();
        }
    }

    private void UpdateRankNumber(int rankNumber)
    {
        m_RankPrefix.RefreshText();
        // Padded to two digits: 3 becomes "03".
        m_RankNumber.SetText(rankNumber.ToString("D2"));

        // Child alignments run first so the prefix and number renderers sit at their new places
        // before their bounds are measured.
        AlignToRenderer[] alignments = m_RankAnchor.GetComponentsInChildren<AlignToRenderer>();
        for (int i = 0; i < alignments.Length; i++)
        {
            alignments[i].Realign();
        }

        Bounds bounds = m_RankPrefix.GetComponent<Renderer>().bounds;
        bounds.Encapsulate(m_RankNumber.GetComponent<Renderer>().bounds);

        // Shifts the anchor horizontally only, so the combined centre of the prefix and the number
        // lands on the anchor's position.
        Vector3 centerOffset = m_RankAnchor.transform.position - bounds.center;
        centerOffset.y = centerOffset.z = 0;
        m_RankAnchor.transform.localPosition += centerOffset;

        // Feather alignments run last because they follow renderers that have just moved.
        for(int i = 0; i < m_FeatherAlignments.Length; i++)
        {
            m_FeatherAlignments[i].Realign();
        }
    }
}
