using System;
using System.Collections;
using PocketPonies.Overworld;
using TelraTia.CyteTec;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// One character of the main menu's selection: loads its avatar rig, shows a copy of it under the
/// character anchor and removes that copy again.
/// </summary>
public class CharacterSelection
{
    private readonly eOverworldPlayerId m_Id;
    private readonly Transform m_Anchor;

    private GameObject m_Resource = null;
    private GameObject m_Asset = null;
    private PelviMex m_CharacterAnimation = null;

    public CharacterSelection(eOverworldPlayerId id, Transform anchor)
    {
        m_Id = id;
        m_Anchor = anchor;
    }

    public string Id { get { return m_Id; } }

    /// <summary>
    /// The animator of the shown copy; null while none is shown.
    /// </summary>
    public PelviMex CharacterAnimation { get { return m_CharacterAnimation; } }

    /// <summary>
    /// Loads the rig (once) from the avatar prefabs, then calls onLoaded.
    /// </summary>
    public IEnumerator Load(Action onLoaded)
    {
        if (m_Resource == null)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(string.Format(AvatarProgression.AVATAR_LOAD_PATH, OverworldCharacterDictionary.data[m_Id].m_RigName));

            while (!request.isDone)
            {
                yield return null;
            }

            m_Resource = request.asset as GameObject;

            if (m_Resource == null)
            {
                Debug.LogError("Could not load avatar rig!");
            }
        }

        onLoaded();
    }

    /// <summary>
    /// Shows a copy of the loaded rig on the anchor, in place of any copy shown before.
    /// </summary>
    public void Instantiate()
    {
        DestroyAsset();

        m_Asset = Object.Instantiate(m_Resource, m_Anchor);
        m_Asset.transform.localPosition = Vector3.zero;
        m_CharacterAnimation = m_Asset.GetComponentInChildren<PelviMex>();
    }

    public void DestroyAsset()
    {
        if (m_Asset != null)
        {
            Object.Destroy(m_Asset);
        }

        m_Asset = null;
        m_CharacterAnimation = null;
    }
}
