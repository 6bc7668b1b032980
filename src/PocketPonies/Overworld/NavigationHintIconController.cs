// NavigationHintIconController.cs

namespace PocketPonies.Overworld
{
    using System;
    using System.Collections.Generic;
    using TelraTia.Extensions;
    using PocketPonies.Challenge.Payoff;
    using PocketPonies.Config;
    using PocketPonies.Discord;
    using PocketPonies.Overworld.Utilities;
    using UnityEngine;

    /// <summary>
    /// Controls and sets positions for Hint Icons
    /// </summary>
    public class NavigationHintIconController : MonoBehaviour
    {
        #region Private Data

        /// <summary>
        /// The constant value of GUI layer.
        /// </summary>
        private const string GUI_LAYER = "GUI";

        /// <summary>
        /// The location of Navigation Hint edges.
        /// </summary>
        [SerializeField]
        private Transform m_LeftEdgeAnchor, m_RightEdgeAnchor;

        /// <summary>
        /// The Hint Icon prefab to use.
        /// </summary>
        [SerializeField]
        private HintIcon m_HintIconPrefab;

        /// <summary>
        /// Does this location have an icon for an entity
        /// with requirements not met?
        /// </summary>
        private bool m_HasHintForNoRequirementsMet;

        /// <summary>
        /// The Hint Icons that follow the player around.
        /// </summary>
        [SerializeField]
        private List<HintIcon> m_Hints = new List<HintIcon>();

        /// <summary>
        /// All of them!
        /// </summary>
        private List<HintIcon> m_AllHints = new List<HintIcon>();

        /// <summary>
        /// Hints on the far left edge.
        /// </summary>
        private List<HintIcon> m_LeftHints = new List<HintIcon>();

        /// <summary>
        /// Hints in near the right edge.
        /// </summary>
        private List<HintIcon> m_RightHints = new List<HintIcon>();

        /// <summary>
        /// Hints in the center of the screen.
        /// </summary>
        private List<HintIcon> m_CenterHints = new List<HintIcon>();

        /// <summary>
        /// New position for each icon to update.
        /// </summary>
        private Vector3 m_NewIconPosition = Vector3.zero;

        /// <summary>
        /// Scratch position used by SetHintPosition. It is kept as a field so each call reuses it
        /// instead of declaring a new local.
        /// </summary>
        private Vector3 m_UpdateNewPosition;

        /// <summary>
        /// Whether or not the icons should be updated.
        /// </summary>
        private bool m_CanUpdate;

        /// <summary>
        /// Record of the total height of all icons.
        /// </summary>
        private float m_TotalIconHeight;

        /// <summary>
        /// The amount of the first icon we've moved before
        /// displaying the first icon.
        /// </summary>
        private float m_IconStartYPos;

        /// <summary>
        /// The bounds of this icon, based on its graphics.
        /// </summary>
        private Bounds m_IconBounds = new Bounds();

        /// <summary>
        /// Number of active icons whose fade has not yet reported back. FadeAllIcons resets it and
        /// the shared onFade callback counts it down.
        /// </summary>
        private int m_IconFadeCount = 0;

        /// <summary>
        /// Run once m_IconFadeCount reaches zero. Each FadeAllIcons call replaces it, so a second
        /// call before the first finishes drops the first callback.
        /// </summary>
        private Action m_OnFadeDone;

        /// <summary>
        /// Number of active icons whose pop-in has not yet reported back. PopInAllIcons resets it
        /// and OnPopInAllIconsDone counts it down.
        /// </summary>
        private int m_IconPopInCount = 0;

        /// <summary>
        /// Run once m_IconPopInCount reaches zero. Each PopInAllIcons call replaces it, so starting
        /// a new pop-in drops any earlier pending callback.
        /// </summary>
        private Action m_OnPopInDone;

        #endregion Private Data

        // + --- PROPERTIES --- + //

        public List<HintIcon> OffscreenNavigationHints
        {
            // This returns the live list itself, not a copy. Changes made by callers change which
            // icons follow the player and get edge-sorted.
            get{ return m_Hints; }
        }

        /// <summary>
        /// This returns the live list of every icon this controller created, following or
        /// stationary.
        /// </summary>
        public List<HintIcon> AllNavigationHints
        {
            get{ return m_AllHints; }
        }

        #region Unity Functions

        void Update()
        {
            // Stays false until some setup method has run, so the edge anchors and lists are never
            // sorted before any icons exist.
            if(m_CanUpdate)
            {
                SortAndUpdateIconPositions();
            }
        }

        #endregion Unity Functions

        /// <summary>
        /// Sets the hint icons for entity. Usually for the
        /// mission board.
        /// </summary>
        /// <param name="entity">Entity.</param>
        /// <param name="data">Data.</param>
        /// <param name="followPlayer">Whether to assume at least part of the path
        /// is never discovered and will always be followed.</param>
        public void SetIconForEntity(EntityBase entity, EntityData data, bool followPlayer)
        {
            // When followPlayer is false this list stays empty, so no icon for the entity becomes
            // a FOLLOW icon.
            List<EntityData> pathToEntity = new List<EntityData>();
            
            if(followPlayer)
            {
                pathToEntity.Add(data);
            }
            
            SortAndInitEntity(entity, pathToEntity, null, followPlayer);
            m_CanUpdate = true;
            
            // A zero-time fade to alpha 0 hides every active icon right away. Its completion then
            // starts the pop-in. When no icons are active, the count starts at or drops to zero,
            // and PopInAllIcons is called straight away from the fade setup.
            FadeAllIcons(0f, 0f, PopInAllIcons);
        }

        /// <summary>
        /// Resets the hints to point to a new entity.
        /// </summary>
        /// <param name="entity">Entity.</param>
        /// <param name="data">Data.</param>
        /// <param name="pathToEntity">Path to entity.</param>
        /// <param name="followPlayer">Whether to assume at least part of the path
        /// is never discovered and will always be followed.</param>
        public void ResetIconForEntity(EntityBase entity, EntityData data, List<EntityData> pathToEntity, bool followPlayer)
        {
            // Only the first step of the path is marked open. That step is the entity reachable
            // from here, so only its icon follows the player.
            List<EntityData> firstDataInPath = new List<EntityData>();
            
            if(followPlayer)
            {
                if(pathToEntity != null && pathToEntity.Count > 0)
                {
                    firstDataInPath.Add(pathToEntity[0]);
                }
                else
                {
                    firstDataInPath.Add(data);
                }
            }
            
            HintIcon icon = null;
            // The loop breaks right after removing, so changing m_AllHints while enumerating it
            // does not throw. The icon is re-added to m_AllHints by the Initialize*Icon call
            // below. It is also removed from m_Hints and the zone lists, so that call decides
            // afresh whether it follows.
            foreach(HintIcon hint in m_AllHints)
            {
                if(hint.Entity == entity)
                {
                    m_AllHints.Remove(hint);
                    m_Hints.Remove(hint);
                    m_LeftHints.Remove(hint);
                    m_RightHints.Remove(hint);
                    m_CenterHints.Remove(hint);
                    icon = hint;
                    break;
                }
            }
            
            // Reusing the existing icon avoids creating a second icon object for the same entity.
            // An icon that is not re-added to m_AllHints is destroyed.
            if(icon != null)
            {
                if(entity is ChallengeEntity)
                {
                    InitializeChallengeIcon(firstDataInPath, entity as ChallengeEntity, icon);
                }
                else if(entity is DoorEntity)
                {
                    InitializeDoorIcon(firstDataInPath, entity as DoorEntity, data, icon);
                }

                if(!m_AllHints.Contains(icon))
                {
                    Destroy(icon.gameObject);
                }
            }
            else
            {
                SortAndInitEntity(entity, firstDataInPath, pathToEntity, followPlayer);
            }
            
            m_CanUpdate = true;
            // Only following icons are hidden here. The fade below then sets every active icon to
            // alpha 0 before the pop-in.
            HideIcons();
            FadeAllIcons(0f, 0f, PopInAllIcons);
        }

        /// <summary>
        /// Initializes the Hint Icons for the given Location.
        /// </summary>
        /// <param name="location">Location.</param>
        public void SetIcons(Location location)
        {
            Location loc = location;
            
            List<EntityData> openEntityDatas = new List<EntityData>();
            List<List<EntityData>> pathsToLockedEntities = new List<List<EntityData>>();
            
            List<EntityData> pathToNextEntity = OverworldPathfindingUtilities.GetPathToNextMission((eLocationId)(loc.LocationData.LocationId));
            // The next-mission path, when present, is always index 0 of pathsToLockedEntities. The
            // FTUX checks below rely on that.
            if(pathToNextEntity != null && pathToNextEntity.Count > 0)
            {
                pathsToLockedEntities.Add(pathToNextEntity);
            }
            
            // Get an icon for discord
            if(DiscordEventProgression.Instance.IsEventStarted
                && DiscordEventProgression.Instance.ActiveEntityId > 0)
            {
                List<EntityData> pathToDiscordChallenge = OverworldPathfindingUtilities.GetPathToChallengeEntity(eOverworldNPCId.DISCORD, (eLocationId)(loc.LocationData.LocationId));
                if(pathToDiscordChallenge != null && pathToDiscordChallenge.Count > 0)
                {
                    pathsToLockedEntities.Add(pathToDiscordChallenge);
                }
            }
            
            // When the grinding FTUX count is 0, this checks whether the last entry of the first
            // path, the target challenge, still has a mission the player can do. If it has none,
            // the save moves to the locked-mission hint step.
            if(SaveManager.Instance.GrindingFTUXCount == 0 && pathsToLockedEntities.Count > 0)
            {
                // Are there any missions in the high XP challenge that have no requirements?
                bool hasNoReqsMet = false;
                ChallengeEntityData entityData = pathsToLockedEntities[0][pathsToLockedEntities[0].Count - 1] as ChallengeEntityData;
                
                // Cancel if there's no entity there
                if(entityData != null)
                {
                    // An available payoff counts as something to do, so the FTUX step is not
                    // advanced.
                    if(PayoffWrapper.Instance.HasPayoff)
                    {
                        hasNoReqsMet = true;
                    }
                    else
                    {
                        foreach(MissionData data in entityData.MissionDatas)
                        {
                            if(data.AreRequirementsAchievable() && 
                                !MissionProgressionManager.Instance.GetMissionProgression(data.MissionId).IsCompleted)
                            {
                                hasNoReqsMet = true;
                                break;
                            }
                        }
                    }

                    if(!hasNoReqsMet)
                    {
                        SaveManager.Instance.SetGrindingFTUXStep(SaveManager.eGrindingFTUXSteps.PLAY_LOCKED_MISSION_CIRCLE_HINT);
                    }
                }
            }
            else if(SaveManager.Instance.GrindingFTUXCount >= 2 && SaveManager.Instance.GrindingFTUXCount < 5)
            {
                // This is a quick hack to have a crucial missions path active when one with no requirements included
                // since we want the player to engage with the missions themselves now
                m_HasHintForNoRequirementsMet = true;
                if(pathsToLockedEntities.Count > 0)
                {
                    pathsToLockedEntities.RemoveAt(0);
                }
            }

            
            // Only the first step of each path is treated as open, so each path makes at most one
            // following icon.
            foreach(List<EntityData> dataList in pathsToLockedEntities)
            {
                // should always have at least one entry
                if(dataList != null && dataList.Count > 0)
                {
                    openEntityDatas.Add(dataList[0]);
                }
            }
            
            bool reinitializedAttachedIcon = false;
            foreach(EntityBase entity in loc.AllEntities)
            {
                reinitializedAttachedIcon = false;
                foreach(List<EntityData> data in pathsToLockedEntities)
                {
                    // An entity on several paths matches only the first path that contains it.
                    // Removing that path and then breaking keeps foreach from continuing over the
                    // changed list.
                    EntityData entityData = GetDataFromEntityBase(entity);

                    // Check to see if there is an icon for this entity
                    if(entityData != null && data != null && data.Contains(entityData))
                    {
                        // Passing the matched path lets a door icon record the path's final
                        // target.
                        SortAndInitEntity(entity, openEntityDatas, data, false);
                        pathsToLockedEntities.Remove(data);
                        reinitializedAttachedIcon = true;
                        break;
                    }
                }
                
                if(!reinitializedAttachedIcon)
                {
                    // Entities on no path still get a stationary icon when their own rules allow
                    // it.
                    SortAndInitEntity(entity, openEntityDatas, null, false);
                }
            }
            
            m_CanUpdate = true;
        }

        /// <summary>
        /// Sets the icon for transform.
        /// </summary>
        /// <returns>The icon for transform.</returns>
        public HintIcon SetIconForTransform(Transform anchor, HintIcon.eNavHintIconTypes iconType, HintIcon.eNavHintIconBehaviourType behaviourType, ChallengeEntityData challengeData)
        {
            // The icon is parented to this controller and its collider is turned off, so it does
            // not take touches.
            HintIcon hint = Instantiate(m_HintIconPrefab, this.transform);
            hint.Initialize(challengeData, anchor, iconType, behaviourType);
            hint.Collider.enabled = false;

            if(behaviourType == HintIcon.eNavHintIconBehaviourType.FOLLOW)
            {
                m_Hints.Add(hint);
            }
            m_AllHints.Add(hint);
            m_CanUpdate = true;
            
            HideIcons();
            // Following icons are hidden first, then every active icon pops in, including ones
            // created earlier.
            PopInAllIcons();
            
            return hint;
        }

        public void HideIcons()
        {
            foreach(HintIcon hint in m_Hints)
            {
                hint.SetAlpha(0f);
            }
        }
        
        public void ShowIcons()
        {
            foreach(HintIcon hint in m_Hints)
            {
                hint.SetAlpha(1f);
            }
        }

        public HintIcon GetIconForEntity(EntityBase entity)
        {
            return m_Hints.Find(x => x.Entity == entity);
        }

        public void FadeAllIcons(float fadeTime, float targetAlpha, Action onDone)
        {
            m_IconFadeCount = m_AllHints.Count;
            m_OnFadeDone = onDone;
            
            Action onFade = delegate
            {
                // The callback fires once the count reaches zero or below. Icons that are inactive
                // are subtracted up front, because they never call back.
                if(--m_IconFadeCount <= 0 && m_OnFadeDone != null)
                {
                    m_OnFadeDone();
                }
            };

            foreach(HintIcon icon in m_AllHints)
            {
                if(icon.gameObject.activeInHierarchy)
                {
                    icon.FadeIcon(fadeTime, targetAlpha, onFade);
                }
                else
                {
                    // If every icon is inactive, the count ends at zero but nothing calls onFade.
                    // In that case m_OnFadeDone never runs.
                    m_IconFadeCount -= 1;
                }
            }
        }

        public void PopInAllIcons()
        {
            PopInAllIcons(null);
        }

        public void PopInAllIcons(Action onDone)
        {
            m_OnPopInDone = onDone;
            m_IconPopInCount = m_AllHints.Count;
            foreach(HintIcon icon in m_AllHints)
            {
                if(icon.gameObject.activeInHierarchy)
                {
                    // Each active icon reports through OnPopInAllIconsDone. Inactive icons are
                    // subtracted here because they never report.
                    icon.PopInIcon(OnPopInAllIconsDone, false);
                }
                else
                {
                    m_IconPopInCount -= 1;
                }
            }
        }

        public void CancelTouches()
        {
            foreach(HintIcon icon in m_Hints)
            {
                icon.CancelTouches();
            }
        }

        /// <summary>
        /// Sets the high XP hint for when players replay the game.
        /// </summary>
        /// <param name="location">Location.</param>
        public void SetReplayFollowHint(Location location, ref HintIcon replayHint)
        {
            // This runs only when no following icon exists, or when SetIcons set the FTUX flag. It
            // stops once the grinding FTUX count reaches 5.
            if(OffscreenNavigationHints.Count == 0 || m_HasHintForNoRequirementsMet)
            {
                if(SaveManager.Instance.GrindingFTUXCount < 5)
                {
                    List<EntityData> highestXPPath = OverworldPathfindingUtilities.GetPathToHighestXPChallenge((eLocationId)(location.LocationData.LocationId));
                    if(highestXPPath != null && highestXPPath.Count > 0)
                    {
                        // This cast assumes the last path entry is ChallengeEntityData. If it is a
                        // different type, the member access throws.
                        eOverworldNPCId highestXPChallengeNPCId = (eOverworldNPCId)((highestXPPath[highestXPPath.Count - 1] as ChallengeEntityData).NPCId);
                        
                        EntityBase pathToEntity = null;
                        foreach(EntityBase entity in location.AllEntities)
                        {
                            ChallengeEntity challenge = entity as ChallengeEntity;
                            DoorEntity door = entity as DoorEntity;
                            
                            if(challenge != null)
                            {
                                // Only the first step of the path is matched. It is the entity
                                // present in this location that leads toward the challenge.
                                if(challenge.Data == highestXPPath[0] as ChallengeEntityData)
                                {
                                    pathToEntity = entity;
                                    break;
                                }
                            }
                            else if(door != null)
                            {
                                if(door.Data == highestXPPath[0] as DoorEntityData)
                                {
                                    pathToEntity = entity;
                                    break;
                                }
                            }
                        }
                        
                        // If no entity matched, pathToEntity is null and ResetIconForEntity gets a
                        // null entity.
                        ResetIconForEntity(pathToEntity, highestXPPath[highestXPPath.Count - 1], highestXPPath, true);
                        
                        if(OffscreenNavigationHints.Count > 0)
                        {
                            foreach(HintIcon hint in OffscreenNavigationHints)
                            {
                                
                                // This checks that the path's first step got a following icon,
                                // then returns that icon.
                                if(GetDataFromEntityBase(hint.Entity) == highestXPPath[0])
                                {
                                    replayHint = hint;
                                    
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        public void SetIconForNextChallengeInProgression(Location currentLocation)
        {
            // Get's from missions that don't fulfill requirements
            List<EntityData> pathToNextMission = OverworldPathfindingUtilities.GetPathToNextMission((eLocationId)(currentLocation.LocationData.LocationId));
            // With no next mission there is nothing to point at, so existing icons are left as
            // they are.
            if(pathToNextMission == null || pathToNextMission.Count == 0)
            {
                return;
            }

            // Set the icon to the next spot the player needs to go
            EntityBase pathToEntity = null;
            // There is no break, so if several entities match, the last one wins.
            foreach(EntityBase entity in currentLocation.AllEntities)
            {
                ChallengeEntity challenge = entity as ChallengeEntity;
                DoorEntity door = entity as DoorEntity;
                
                if(challenge != null && challenge.Data == pathToNextMission[0])
                {
                    pathToEntity = entity;
                }
                else if(door != null && door.Data == pathToNextMission[0])
                {
                    pathToEntity = entity;
                }
            }
            
            ResetIconForEntity(pathToEntity, pathToNextMission[pathToNextMission.Count - 1], pathToNextMission, true);
        }

        /// <summary>
        /// Determines if we need an icon to track the given entity, and creates it if needed.
        /// </summary>
        /// <param name="entityBase">Entity base.</param>
        /// <param name="openEntities">Open entities.</param>
        /// <param name="forceFollowPlayer">if set to <c>true</c> force follow player.</param>
        private void SortAndInitEntity(EntityBase entityBase, List<EntityData> openEntities, List<EntityData> pathToEntity, bool forceFollowPlayer)
        {
            // Hidden items never get a hint icon.
            if(entityBase is HiddenItemEntity)
            {
                return;
            }
            
            if(entityBase is ChallengeEntity)
            {
                InitializeChallengeIcon(openEntities, (entityBase as ChallengeEntity));
            }
            else if(entityBase is DoorEntity)
            {
                EntityData data = null;
                if(pathToEntity != null && pathToEntity.Count > 0)
                {
                    // A door icon targets the final entity of the path, not the door itself.
                    data = pathToEntity[pathToEntity.Count - 1];
                }
                
                InitializeDoorIcon(openEntities, (entityBase as DoorEntity), data);
            }
        }

        /// <summary>
        /// Creates an icon for a Challenge entity if certain criteria is met.
        /// </summary>
        /// <param name="openEntities">Open entities.</param>
        /// <param name="entity">Entity.</param>
        /// <param name="iconToReplace">Icon to replace.</param>
        private void InitializeChallengeIcon(List<EntityData> openEntities, ChallengeEntity entity, HintIcon iconToReplace = null)
        {   
            // Don't need an icon if we're trying to play the next mission.
            string nextMissionId = MissionProgressionManager.Instance.GetNextMissionID();
            // The rule applies only while a next mission exists. In that case a challenge gets no
            // icon unless one of its missions is master, is the next mission, or has achievable
            // requirements.
            if(!string.IsNullOrEmpty(nextMissionId))
            {
                bool willNeverUnlock = true;
                foreach(MissionData mission in entity.Data.MissionDatas)
                {
                    if(mission.IsMaster || string.Compare(nextMissionId, mission.MissionId) == 0 || mission.AreRequirementsAchievable())
                    {
                        willNeverUnlock = false;
                        break;
                    }
                }
                
                if(willNeverUnlock)
                {
                    return;
                }
            }
            
            HintIcon icon = iconToReplace;
            HintIcon.eNavHintIconBehaviourType behaviourType = HintIcon.eNavHintIconBehaviourType.STATIONARY;
            
            if(icon == null)
            {
                // A new icon is created only when none is being reused. The early return above
                // happens before this, so a skipped challenge creates no object.
                icon = Instantiate(m_HintIconPrefab, this.transform);
            }
            
            bool shouldFollow = false;
            foreach(EntityData data in openEntities)
            {
                if(entity.Data == data)
                {
                    shouldFollow = true;
                    behaviourType = HintIcon.eNavHintIconBehaviourType.FOLLOW;
                    break;
                }
            }

            icon.Initialize(entity, null, HintIcon.eNavHintIconTypes.CHALLENGE, behaviourType);
            
            if(shouldFollow)
            {
                m_Hints.Add(icon);
            }
            else
            {
                // Stationary icons sit on the entity and are never edge-sorted.
                SetHintPosition(icon, this.transform);
            }
            m_AllHints.Add(icon);
        }

        /// <summary>
        /// Creates an icon for a Door entity if certain criteria is met.
        /// </summary>
        /// <param name="openEntities">Open entities.</param>
        /// <param name="entity">Entity.</param>
        private void InitializeDoorIcon(List<EntityData> openEntities, DoorEntity entity, EntityData targetEntityData, HintIcon iconToReplace = null)
        {
            bool shouldHideIcon = true;
            HintIcon.eNavHintIconBehaviourType behaviourType = HintIcon.eNavHintIconBehaviourType.STATIONARY;
            bool shouldFollow = false;
            
            foreach(EntityData data in openEntities)
            {
                if(entity.Data == data)
                {
                    shouldFollow = true;
                    behaviourType = HintIcon.eNavHintIconBehaviourType.FOLLOW;
                    break;
                }
            }
            
            // The door needs its requirements met. Edge doors also need a following icon, because
            // a stationary edge-door icon would only point back out of the location.
            if(entity.Data.AreRequirementsMet())
            {
                if(!entity.Data.IsLocationEdgeDoor || shouldFollow)
                {
                    shouldHideIcon = false;
                }
            }
            
            if(shouldHideIcon)
            {
                return;
            }
            
            HintIcon icon = iconToReplace;
            if(icon == null)
            {
                icon = Instantiate(m_HintIconPrefab, this.transform);
            }
            

            if(shouldFollow)
            {
                icon.Initialize(entity, targetEntityData, HintIcon.eNavHintIconTypes.DOOR, behaviourType);
                m_Hints.Add(icon);
            }
            else
            {
                icon.Initialize(entity, null, HintIcon.eNavHintIconTypes.DOOR, behaviourType);

                // Don't set door icons for edge doors when we don't have an icon following
                if(entity.Data.IsLocationEdgeDoor)
                {
                    // This return is reached only when iconToReplace was passed in. A door must be
                    // an edge door and also shouldFollow for the icon to pass the check above.
                    return;
                }

                SetHintPosition(icon, this.transform);
            }
            m_AllHints.Add(icon);
        }

        /// <summary>
        /// Sorts the Hint Icons and updates where they should be.
        /// </summary>
        private void SortAndUpdateIconPositions()
        {
            // First sort through the hints to see if they belong in
            // the center of the screen.
            for(int i = 0; i < m_Hints.Count; ++i)
            {
                // The edge anchors are GUI-camera transforms. They are converted into main-camera
                // world space so they can be compared with entity positions.
                if(m_Hints[i].EntityPosition.x < m_LeftEdgeAnchor.position.GUICameraToMainCameraWorldSpace().x)
                {
                    // The Contains checks mean state changes run only when an icon crosses a zone,
                    // not on every frame.
                    if(!m_LeftHints.Contains(m_Hints[i]))
                    {
                        m_Hints[i].SetIsInCenter(false);
                        m_Hints[i].SetSwapIcon(false);
                        m_Hints[i].gameObject.ChangeLayersRecursively(GUI_LAYER);
                        m_LeftHints.Add(m_Hints[i]);
                        m_RightHints.Remove(m_Hints[i]);
                        m_CenterHints.Remove(m_Hints[i]);
                    }
                }
                else if(m_Hints[i].EntityPosition.x > m_RightEdgeAnchor.position.GUICameraToMainCameraWorldSpace().x)
                {
                    if(!m_RightHints.Contains(m_Hints[i]))
                    {
                        m_Hints[i].SetIsInCenter(false);
                        m_Hints[i].SetSwapIcon(false);
                        m_Hints[i].gameObject.ChangeLayersRecursively(GUI_LAYER);
                        m_RightHints.Add(m_Hints[i]);
                        m_LeftHints.Remove(m_Hints[i]);
                        m_CenterHints.Remove(m_Hints[i]);
                    }
                }
                else
                {
                    if(!m_CenterHints.Contains(m_Hints[i]))
                    {
                        m_CenterHints.Add(m_Hints[i]);
                        m_Hints[i].SetIsInCenter(true);
                        m_Hints[i].SetSwapIcon(true);
                        m_Hints[i].gameObject.ChangeLayersRecursively(GUI_LAYER);
                        if(m_LeftHints.Contains(m_Hints[i]))
                        {
                            m_LeftHints.Remove(m_Hints[i]);
                        }
                        else if(m_RightHints.Contains(m_Hints[i]))
                        {
                            m_RightHints.Remove(m_Hints[i]);
                        }
                    }
                }
            }
            
            UpdateCenterIcons(m_CenterHints);
            UpdateEdgeIcons(m_LeftEdgeAnchor, m_LeftHints);
            UpdateEdgeIcons(m_RightEdgeAnchor, m_RightHints);
        }
        
        /// <summary>
        /// Updates the center hint icons, which need scaling more than
        /// positioning.
        /// </summary>
        /// <param name="m_Hints">M hints.</param>
        private void UpdateCenterIcons(List<HintIcon> m_Hints)
        {
            for(int i = 0; i < m_Hints.Count; ++i)
            {
                m_Hints[i].ScaleIcon(CameraManager.Instance.MainCamera.transform.position);
                // An icon coming back from an edge is re-parented from its anchor to this
                // controller.
                m_Hints[i].transform.parent = this.transform;
                
                Vector3 targetPos = m_Hints[i].EntityPosition.MainCameraToGUICameraWorldSpace();
                // The icon keeps its own depth and takes only x and y from the entity's screen
                // spot.
                targetPos.z = m_Hints[i].transform.position.z;
                m_Hints[i].UseOffset = true;
                m_Hints[i].TargetPosition = targetPos;
            }
        }
        
        /// <summary>
        /// Updates the on-screen edge hint icons.
        /// </summary>
        /// <param name="anchor">Anchor.</param>
        /// <param name="hints">Hints.</param>
        private void UpdateEdgeIcons(Transform anchor, List<HintIcon> hints)
        {
            SortByType(ref hints);
            
            m_TotalIconHeight = 0f;
            // This sums the heights of every following icon, not only the icons on this edge.
            // Stacks are therefore centered as if all following icons shared the edge.
            for(int i = 0; i < m_Hints.Count; ++i)
            {
                m_TotalIconHeight += m_Hints[i].gameObject.GetRendererBounds().size.y;
            }
            
            // The stack starts half the total height above the anchor. For example, two icons 1
            // unit tall give a start 1 unit above the anchor.
            m_IconStartYPos = m_TotalIconHeight / 2f;
            
            for(int i = 0; i < hints.Count; ++i)
            {
                hints[i].ScaleIcon(anchor.position.GUICameraToMainCameraWorldSpace());
                m_NewIconPosition = anchor.position;
                
                hints[i].transform.parent = anchor;
                m_IconBounds = hints[i].gameObject.GetRendererBounds();

                if(hints.Count > 1)
                {
                    // Each stacked icon is centered in its own slot. It moves down one
                    // half-height, is placed, then moves down another. For example, with start 1
                    // and height 1 the icons land at 0.5 and -0.5.
                    m_IconStartYPos -= m_IconBounds.extents.y;
                    m_NewIconPosition.y += m_IconStartYPos;
                    m_IconStartYPos -= m_IconBounds.extents.y;

                    hints[i].UseOffset = false;
                }
                else
                {
                    // A lone icon tracks the entity's height along the edge instead of being
                    // stacked.
                    m_NewIconPosition.y = hints[0].EntityPosition.y;
                    hints[i].UseOffset = true;
                }
                
                if(hints[i].EntityPosition.x > anchor.position.GUICameraToMainCameraWorldSpace().x)
                {
                    m_NewIconPosition.x += m_IconBounds.extents.x * -1;
                }
                else if(hints[i].EntityPosition.x < anchor.position.GUICameraToMainCameraWorldSpace().x)
                {
                    m_NewIconPosition.x += m_IconBounds.extents.x;
                }

                // Depth goes from -Count to -1, so later icons in the list sit at a different z
                // from earlier ones.
                m_NewIconPosition.z += i - hints.Count;
                hints[i].TargetPosition = m_NewIconPosition;
            }
        }
        
        /// <summary>
        /// Sorts the Hint Icons by type, with Discord being the highest and most
        /// optimal to show.
        /// </summary>
        /// <param name="hints">Hints.</param>
        private void SortByType(ref List<HintIcon> hints)
        {
            List<HintIcon> newList = new List<HintIcon>();
            ChallengeEntityData challengeData = null;
            
            // The loop walks backwards so Remove does not skip items. As a result the Discord
            // icons end up in reverse order.
            for(int i = hints.Count - 1; i > -1; --i)
            {
                challengeData = GetDataFromEntityBase(hints[i].Entity) as ChallengeEntityData;
                if(challengeData != null && challengeData.NPCId == eOverworldNPCId.DISCORD)
                {
                    newList.Add(hints[i]);
                    hints.Remove(hints[i]);
                }
            }
            
            newList.AddRange(hints);
            // Because of ref, the caller's variable now points to a new list. The controller's
            // m_LeftHints and m_RightHints are passed by value, so they keep their original order,
            // minus the Discord icons that were removed.
            hints = newList;
        }

        /// <summary>
        /// Sets the position of a Hint Icon reference
        /// without using the local controller list.
        /// </summary>
        /// <param name="hint">Hint.</param>
        /// <param name="parent">Parent.</param>
        private void SetHintPosition(HintIcon hint, Transform parent)
        {
            hint.transform.parent = parent;
            m_UpdateNewPosition = hint.EntityPosition;
            // The icon goes at the entity's position but takes the parent's depth.
            m_UpdateNewPosition.z = parent.position.z;
            
            hint.UseOffset = true;
            hint.TargetPosition = m_UpdateNewPosition;
        }

        /// <summary>
        /// Gets the data from an EntityBase supertype.
        /// </summary>
        /// <returns>The data from entity base.</returns>
        /// <param name="entity">Entity.</param>
        private EntityData GetDataFromEntityBase(EntityBase entity)
        {
            if(entity is ChallengeEntity)
            {
                return (entity as ChallengeEntity).Data;
            }
            else if(entity is DoorEntity)
            {
                return (entity as DoorEntity).Data;
            }

            return null;
        }

        private void OnPopInAllIconsDone()
        {
            // This fires once the count reaches zero or below, matching the counting in
            // PopInAllIcons.
            if(--m_IconPopInCount <= 0 && m_OnPopInDone != null)
            {
                m_OnPopInDone();
            }
        }
    }
}
