using System.Collections.Generic;
using PocketPonies.Discord;
using PocketPonies.Overworld.Utilities;
using UnityEngine;

namespace PocketPonies.Overworld
{
    /// <summary>
    /// The location the overworld shows: its data (from LocationManager), the player, and an entity for each
    /// entity data there now (by its lifetime: always, while the location is in its FTUX, or during the
    /// Discord event), made from the templates and placed in data order from the entity anchor,
    /// m_EntitySpacing apart.
    /// </summary>
    public class Location : MonoBehaviour
    {
        [SerializeField]
        private List<EntityBase> m_EntityTemplates = new List<EntityBase>();

        [SerializeField]
        private Transform m_EntityAnchor;

        [SerializeField]
        private float m_EntitySpacing = 600f;

        [SerializeField]
        private Transform m_PlayerStart;

        [SerializeField]
        private LocationInfo m_LocationInfo;

        [SerializeField]
        private List<AudioSource> m_SoundEffects = new List<AudioSource>();

        private readonly List<EntityBase> m_AllEntities = new List<EntityBase>();
        private readonly List<ChallengeEntity> m_AllChallengeEntities = new List<ChallengeEntity>();

        public LocationData LocationData { get; private set; }

        public LocationInfo LocationInfo { get { return m_LocationInfo; } }

        public PlayableCharacterController Player { get; private set; }

        public List<EntityBase> AllEntities { get { return m_AllEntities; } }

        public List<ChallengeEntity> AllChallengeEntities { get { return m_AllChallengeEntities; } }

        /// <summary>
        /// Shows the location: the player at its start, and its entities.
        /// </summary>
        public void InitLocation(eLocationId locationId, PlayableCharacterController player)
        {
            Player = player;
            player.transform.position = m_PlayerStart.position;
            ReloadEntities(locationId);
        }

        /// <summary>
        /// Makes the location's entities again, for what is there now.
        /// </summary>
        public void ReloadEntities(string locationId)
        {
            foreach (EntityBase entity in m_AllEntities)
            {
                Destroy(entity.gameObject);
            }
            m_AllEntities.Clear();
            m_AllChallengeEntities.Clear();

            LocationData = LocationManager.Instance.GetLocation(locationId);
            foreach (EntityData data in LocationData.AllEntitiesDatas)
            {
                EntityBase entity = IsThereNow(data, locationId) ? OverworldUtilities.CreateEntity(data, m_EntityTemplates, m_EntityAnchor) : null;
                if (entity != null)
                {
                    entity.transform.localPosition = new Vector3(m_AllEntities.Count * m_EntitySpacing, 0f, 0f);
                    entity.Initialize(data, this);
                    m_AllEntities.Add(entity);
                    if (entity is ChallengeEntity)
                    {
                        m_AllChallengeEntities.Add((ChallengeEntity)entity);
                    }
                }
            }
        }

        /// <summary>
        /// Which way (the sign of x) the next step towards the next mission lies from the position; 0 when
        /// there is none here.
        /// </summary>
        public float GetNextEntityDirection(Vector3 position)
        {
            List<EntityData> path = OverworldPathfindingUtilities.GetPathToNextMission(LocationData.LocationId);
            EntityBase next = path == null || path.Count == 0 ? null : m_AllEntities.Find(entity => entity.EntityData == path[0]);
            return next == null ? 0f : Mathf.Sign(next.transform.position.x - position.x);
        }

        public void StartSoundEffects()
        {
            m_SoundEffects.ForEach(sound => sound.Play());
        }

        public void EndSoundEffects()
        {
            m_SoundEffects.ForEach(sound => sound.Stop());
        }

        private static bool IsThereNow(EntityData data, eLocationId locationId)
        {
            switch (data.Lifetime)
            {
                case EntityData.eEntityLifetime.FTUX:
                    return SaveManager.Instance.IsLocationInFTUX(locationId);
                case EntityData.eEntityLifetime.DISCORD:
                    return DiscordEventProgression.Instance.IsEventStarted;
                default:
                    return true;
            }
        }
    }
}
