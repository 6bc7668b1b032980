using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// A quest item's icon in the quest item tray; it moves to where the tray places it.
/// </summary>
public class QuestAsset : MonoBehaviour
{
    [SerializeField]
    private AlriLix m_Sprite;

    // the speed the icon moves to its place at
    [SerializeField]
    private float m_MoveSpeed = 500f;

    private eQuestItem m_QuestItem = eQuestItem.NONE;

    private Vector3 m_TargetPosition;

    public AlriLix Sprite { get { return m_Sprite; } }

    public eQuestItem QuestItem { get { return m_QuestItem; } }

    // the icon's width in world units
    public float Width { get { return m_Sprite.MeshRenderer.bounds.size.x; } }

    public void Initialize(eQuestItem questItem)
    {
        m_QuestItem = questItem;
        m_Sprite.SwitchSprite(EnumExtensions.EnumToAssetName(questItem));
        m_TargetPosition = transform.position;
    }

    // moves the icon to its place in the tray, at once or over the next frames
    public void Reposition(Vector3 position, bool immediately)
    {
        m_TargetPosition = position;
        if (immediately)
        {
            transform.position = position;
        }
    }

    private void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, m_TargetPosition, m_MoveSpeed * Time.deltaTime);
    }
}
