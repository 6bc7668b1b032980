using PocketPonies.Overworld;
using PocketPonies.Overworld.Requirement;
using PocketPonies.Utilities;
using UnityEngine;

namespace PocketPonies.ChallengePrep
{
    /// <summary>
    /// The sign over a team slot telling the requirement of the mission's slot at that index: it shows
    /// only for a slot with a requirement, and an element requirement colours its sprite.
    /// </summary>
    public class MissionPanelRequirementBase : MonoBehaviour
    {
        [SerializeField] private int m_SlotIndex = 0;
        [SerializeField] private AlriLix m_ElementSprite = null;

        public virtual void Initialize(MissionData missionData)
        {
            bool hasRequirement = m_SlotIndex < missionData.SlotRequirements.Count && missionData.SlotRequirements[m_SlotIndex].HasRequirement;
            gameObject.SetActive(hasRequirement);
            if (hasRequirement && m_ElementSprite != null)
            {
                foreach (PonyElementRequirement requirement in missionData.SlotRequirements[m_SlotIndex].GetRequirementsOfType<PonyElementRequirement>())
                {
                    m_ElementSprite.SetSpriteElementColour(requirement.ElementId);
                }
            }
        }
    }
}
