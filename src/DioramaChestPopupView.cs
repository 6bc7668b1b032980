/*
 * Shows the ponies of one diorama as tokens around a chest, dimming locked ones and opening the
 * chest once all are unlocked. OnViewLoaded reads the diorama from the parameters and picks the
 * even or odd token layout by pony count. It fills the tokens in the order given by
 * GetNextTokenIndex. Token backgrounds are moved onto colour-ramped material copies kept in
 * m_SharedMaterials, and OnDestroy destroys those copies. Start drives the popup itself only when
 * no FlowManager exists, using the debug diorama.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PocketPonies.Utilities;
using TelraTia.Extensions;

/// <summary>
/// Popup view that shows the diorama view of a unlocked ponies diorama
/// </summary>
public class DioramaChestPopupView : PopupView
{
    private readonly Vector3 CHEST_OPEN_POSITION = new Vector3(30f, 8.5f, -1f);

    /// <summary>
    /// Maps each original background material to the ramped copy made from it, so each original is
    /// copied once and every copy can be destroyed later.
    /// </summary>
    private Dictionary<Material, Material> m_SharedMaterials = new Dictionary<Material, Material>();
    /// <summary>
    /// Token list of the layout chosen by m_IsEvenPonyCount; it only holds the right list after
    /// OnViewLoaded has set that flag.
    /// </summary>
    private List<sPonyTokens> CurrentList
    {
        get
        {
            if(m_IsEvenPonyCount)
            {
                return m_EvenPonyTokens;
            }
            else
            {
                return m_OddPonyTokens;
            }
        }
    }

    private const string PONY_ASSET_SPRITE_FORMAT = "Bonus_{0}";
    private const string CHEST_OPEN_SPRITE_NAME = "Bonus_ChestPopUpOpen_32";
    private const string DOUBLE_XP_TEXT = "double XP!";
    /// <summary>
    /// Rich-text colour tag wrapped around the double XP text in the description.
    /// </summary>
    private const string COLOR_FORMAT = "<color=#f9e450>{0}</color>";

    public const string DIORAMA_KEY = "PonyList";
    public const string CHEST_FTUX = "ChestFtux";

    [Header("DEBUG")]
    [SerializeField, TypeSafeEnum(typeof(eSaddlebagDiorama))]
    private string m_DebugDiorama;

    [Space]
    [SerializeField]
    private AlriLix m_Chest;
    [SerializeField]
    private MultiShadowTextOutline m_Title;
    [SerializeField]
    private LocalizedTextShadow m_Description;
    [SerializeField]
    private TextMesh m_DescriptionTextMesh;
    [SerializeField]
    private Texture m_TokenColorRamp;
    [SerializeField]
    private MeshRenderer m_ScreenshotQuad;

    [Header("Layout")]
    [SerializeField]
    private GameObject m_EvenPoniesLayout;
    [SerializeField]
    private List<sPonyTokens> m_EvenPonyTokens;

    [SerializeField]
    private GameObject m_OddPoniesLayout;
    [SerializeField]
    private List<sPonyTokens> m_OddPonyTokens;

    private bool m_IsEvenPonyCount;

    [Serializable]
    private struct sPonyTokens
    {
        public AlriLix PonyAsset;
        public AlriLix Background;
        public GameObject Checkmark;
    }

    protected override void Start()
    {
        base.Start();

        // Without a FlowManager the scene runs on its own, so the managers it needs are set up
        // here and the view is loaded with m_DebugDiorama and opened directly.
        if (FlowManager.IsInstanceNull)
        {
            LocalizationManager.Instance.InitWithSavedLanguage();

            if (DataServerClient.IsInstanceNull)
            {
                DataServerClient.Instance.Initialize("BriraLorPocketPonies1.5.1",
                                                     LocalizationManager.Instance.Language,
                                                     null,
                                                     DataServerClient.eDataServerCallbackMode.Single);
            }

            if (ConfigurationManager.IsInstanceNull)
            {
                ConfigurationManager.Instance.Initialize();
            }

            StoreUtilities.InitializePonyLockState();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(DioramaChestPopupView.DIORAMA_KEY, m_DebugDiorama);
            OnViewLoaded(parameters);
            OpenView(new Dictionary<string, object>());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        List<Material> keys = new List<Material>(m_SharedMaterials.Keys);

        for (int i = 0; i < keys.Count; ++i)
        {
            Destroy(m_SharedMaterials[keys[i]]);
            m_SharedMaterials[keys[i]] = null;
        }

        m_SharedMaterials.Clear();
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        // Without a diorama entry no tokens are touched; only the texts, screenshot quad and HUD
        // depths are refreshed.
        if (parameters.ContainsKey(DIORAMA_KEY))
        {
            List<ePocketPonyId> pdi;

            if (RainbowMode.IsEnabled(RainbowMode.eLocation.DIORAMA))
            {
                pdi = PocketPonyDataManager.Instance.GetRainbowPoniesFromDiorama(
                                (eSaddlebagDiorama)parameters[DIORAMA_KEY].ToString());
            }
            else
            {
                pdi = PocketPonyDataManager.Instance.GetPoniesFromDiorama(
                                (eSaddlebagDiorama)parameters[DIORAMA_KEY].ToString());
            }

            // Odd and even counts use separate layouts, and only the unused one is deactivated
            // here.
            m_IsEvenPonyCount = pdi.Count % 2 == 0;

            if(m_IsEvenPonyCount)
            {
                m_OddPoniesLayout.SetActive(false);
            }
            else
            {
                m_EvenPoniesLayout.SetActive(false);
            }

            int index = 0;
            string asset;
            PocketPonyData data;
            int discoveredPonies = 0;

            // For every pony the sprite name is looked up in the first token's sprite list, and
            // the first name containing the pony's asset name is used.
            var sprites = CurrentList[0].PonyAsset.SpriteDataList;
            // The start token is the count minus two, rounded up to even. Five ponies start at 4,
            // four at 2, and one pony at 0, because -1 % 2 is -1 in C#.
            var tokenIndex = pdi.Count - 2;

            if(tokenIndex % 2 != 0)
            {
                tokenIndex++;
            }

            for(; index < pdi.Count; ++index)
            {
                asset = ePocketPonyId.StrippedPonyId(pdi[index]).EnumToAssetName();

                for(int i = 0; i < sprites.Count; i++)
                {
                    if(sprites[i].name.Contains(asset))
                    {
                        CurrentList[tokenIndex].PonyAsset.SwitchSprite(sprites[i].name);
                        break;
                    }
                }

                // Locked ponies lose their checkmark and are drawn in black; only unlocked ones
                // count toward opening the chest.
                if(!StoreUtilities.IsPonyUnlocked(pdi[index]))
                {
                    CurrentList[tokenIndex].Checkmark.SetActive(false);
                    CurrentList[tokenIndex].PonyAsset.color = Color.black;
                }
                else
                {
                    discoveredPonies++;
                }

                data = PocketPonyDataManager.Instance.GetPonyData(pdi[index]);

                Renderer background = CurrentList[index].Background.MeshRenderer;
                // A background already using one of the ramped copies is skipped. Otherwise its
                // material is swapped for the copy of that original, which is created the first
                // time that original is seen and shared by later backgrounds that use it.
                if (background.sharedMaterial != null && !m_SharedMaterials.ContainsValue(background.sharedMaterial))
                {
                    if (!m_SharedMaterials.ContainsKey(background.sharedMaterial))
                    {
                        m_SharedMaterials.Add(background.sharedMaterial,
                            ColourRamping.CreateMaterial(background.sharedMaterial, 
                                                         m_TokenColorRamp, 
                                                         ColourRamping.eRampingShader.REGULAR));
                    }
                    background.sharedMaterial = m_SharedMaterials[background.sharedMaterial];
                }

                ColourRamping.SetSpriteElementColour(CurrentList[tokenIndex].Background,
                                                     data.Element);

                tokenIndex = GetNextTokenIndex(tokenIndex);
            }

            // If all ponies unlocked, make the chest open
            if(discoveredPonies == pdi.Count)
            {
                // With zero ponies both counts are 0, so the chest opens as well.
                m_Chest.SwitchSprite(CHEST_OPEN_SPRITE_NAME);
                m_Chest.transform.localPosition = CHEST_OPEN_POSITION;
            }

            // Continues from an index equal to the pony count, hiding the backgrounds of the
            // unused tokens.
            for(; index < CurrentList.Count; ++index)
            {
                CurrentList[index].Background.gameObject.SetActive(false);
            }
        }

        m_Title.RefreshText();
        m_Description.RefreshText();

        // Rainbow mode FTUX
        m_DescriptionTextMesh.text = m_DescriptionTextMesh.text.Replace(DOUBLE_XP_TEXT, string.Format(COLOR_FORMAT, DOUBLE_XP_TEXT));

        // A texture passed under ScreenshotTransition is shown on the quad; otherwise the quad
        // stays off.
        if(parameters.ContainsKey("ScreenshotTransition"))
        {
            m_ScreenshotQuad.material.mainTexture = (Texture)parameters["ScreenshotTransition"];
        }
        else
        {
            m_ScreenshotQuad.enabled = false;
        }

        // HUD depths are refreshed on load and again after the popup closes.
        SingletonComponent<TopHUDController>.Instance.RefreshDepth();
        SingletonComponent<BottomHUDController>.Instance.RefreshDepth();

        base.OnViewLoaded(parameters);
    }

    protected override void StartOpeningSequence()
    {
        base.StartOpeningSequence();

        // Set the ftux flag after the opening transition so the FTUX doesn't interrup
        if(!SaveManager.Instance.HasSeenDioramaChestFTUX)
        {
            // The flag is saved before the event fires, so the FTUX event is raised at most once
            // per save.
            SaveManager.Instance.HasSeenDioramaChestFTUX = true;
            GameEvents.Fire(GameEvent.FTUX_DioramaChestPopup, this, new object[0]);
        }
    }

    protected override void OnPopupViewClosed()
    {
        base.OnPopupViewClosed();

        // Hides the quad before the screenshot it shows is released.
        m_ScreenshotQuad.enabled = false;
        SingletonComponent<SceneTransitionManager>.Instance.ReleaseScreenShot();

        SingletonComponent<TopHUDController>.Instance.RefreshDepth();
        SingletonComponent<BottomHUDController>.Instance.RefreshDepth();
    }

    /// <summary>
    /// Walks even indices down to 0, jumps to 1, then walks odd indices up. Starting from 4 the
    /// order is 4, 2, 0, 1, 3, so five ponies use tokens 0 to 4 once each.
    /// </summary>
    private int GetNextTokenIndex(int current)
    {
        if(current == 0)
        {
            return 1;
        }
        else if(current % 2 == 0)
        {
            return current - 2;
        }
        else
        {
            return current + 2;
        }
    }
}
