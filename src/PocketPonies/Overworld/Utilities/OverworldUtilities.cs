using System.Collections.Generic;
using PocketPonies.Discord;
using PocketPonies.ThemedEvent;
using PocketPonies.MysteryBoxes.Probabilities;
using UnityEngine;

namespace PocketPonies.Overworld.Utilities
{
    public static class OverworldUtilities
    {
        private const string ENTITIES_PREFAB_FULL_PATH = "Prefabs/Scenes/Overworld/Entities/{0}";

        private const string CHALLENGE_ENTITY_PREFAB_NAME = "Challenge";
        private const string DISCORD_ENTITY_PREFAB_NAME = "DiscordChallenge";
        private const string DOOR_ENTITY_PREFAB_NAME = "Door";
        private const string HIDDEN_ITEM_ENTITY_PREFAB_NAME = "HiddenItem";
        private const string MYSTERYBOX_ENTITY_PREFAB_NAME = "MysteryBox";
        private const string THEME_HIDDEN_ITEM_ENTITY_PREFAB_NAME = "ThemeHiddenItem";

        private const string DIALOG_OBJECT_NAME_FORMAT = "{0}_Stage{1}_{2}";
        private const string DIALOG_OBJECT_START = "Start";
        private const string DIALOG_OBJECT_END = "End";

        #region ftux const vars
        private const string HALLWAY_1_FTUX_BEFORE_MYSTERY_BOX = "WelcomeFTUX";
        private const string HALLWAY_1_FTUX_AFTER_PONY_REVEAL = "FarewellFTUX";
        private const string FTUX_CHALLENGE_DIALOG = "IngameFTUX";
        #endregion ftux const vars

        #region discord const vars
        private const int DISCORD_START_DIALOG_COUNT = 4;
        private const int DISCORD_REPLAY_DIALOG_COUNT = 4;

        private const string DISCORD_FIRST_APPEARANCE_DIALOG = "FirstAppearance";
        private const string DISCORD_EVENT_START_DIALOG = "Start";
        private const string DISCORD_REPLAY_DIALOG = "Return";
        #endregion discord const vars

        /// <summary>
        /// Returns null when the data type has no template or the matching prefab name is not in
        /// the list, so callers must check for null.
        /// </summary>
        public static EntityBase CreateEntity(EntityData entityData, List<EntityBase> entityTemplates, Transform entityAnchor)
        {
            System.Type dataType = entityData.GetType();
            EntityBase template = null;

            if (dataType == typeof(ChallengeEntityData))
            {
                //Check to see if this entity is the Discord or a regular Challenge entity.
                if ((entityData as ChallengeEntityData).Lifetime == EntityData.eEntityLifetime.DISCORD)
                {
                    template = entityTemplates.Find(x => x.name.CompareTo(DISCORD_ENTITY_PREFAB_NAME) == 0);
                }
                else
                {
                    template = entityTemplates.Find(x => x.name.CompareTo(CHALLENGE_ENTITY_PREFAB_NAME) == 0);
                }
            }
            else if (dataType == typeof(ThemeHiddenItemEntityData))
            {
                // A theme hidden item only spawns if its item is the active theme item; otherwise
                // no entity is created.
                if (template == null)
                {
                    if (ThemeHiddenItemManager.Instance.ActiveThemeItem == (entityData as ThemeHiddenItemEntityData).ThemeItem)
                    {
                        template = entityTemplates.Find(x => x.name.CompareTo(THEME_HIDDEN_ITEM_ENTITY_PREFAB_NAME) == 0);
                    }
                }
            }
            else if (dataType == typeof(HiddenItemEntityData))
            {
                template = entityTemplates.Find(x => x.name.CompareTo(HIDDEN_ITEM_ENTITY_PREFAB_NAME) == 0);
            }
            else if (dataType == typeof(DoorEntityData))
            {
                template = entityTemplates.Find(x => x.name.CompareTo(DOOR_ENTITY_PREFAB_NAME) == 0);
            }

            EntityBase instantiatedEntity = null;

            if (template != null)
            {
                instantiatedEntity = MonoBehaviour.Instantiate<EntityBase>(template, entityAnchor);
                // The instance is reset to sit exactly on the anchor, whatever the prefab's own
                // transform was.
                instantiatedEntity.transform.localPosition = Vector3.zero;
                instantiatedEntity.transform.localEulerAngles = Vector3.zero;
                instantiatedEntity.transform.localScale = Vector3.one;
            }

            return instantiatedEntity;
        }

        /**
         * @brief  Converts a world space position from the main camera into a world space position for the ui camera.
         * @param[in]  worldSpace The world space position in the main camera's coords.
         * @return  world space in the ui camera's coords.
         */
        public static Vector2 MainCameraToGUICameraWorldSpace(this Vector3 worldSpace)
        {
            Vector2 tempScreen = CameraManager.Instance.MainCamera.WorldToScreenPoint(worldSpace);
            return CameraManager.Instance.GUICamera.ScreenToWorldPoint(tempScreen);
        }

        /**
         * @brief Converts a world space position from the ui camera into a world space position for the main camera.
         * @param[in] GUISpace This has to be a vector 3 because the z axis is problematic for the ui camera.
         * @return world space in the main camera's coords.
         */
        public static Vector3 GUICameraToMainCameraWorldSpace(this Vector3 GUISpace)
        {
            Vector2 tempScreen = CameraManager.Instance.GUICamera.WorldToScreenPoint(GUISpace);
            return CameraManager.Instance.MainCamera.ScreenToWorldPoint(tempScreen);
        }

        /**
         * @brief Does a screen space check on a provided object's x position to see if it is visible on screen.
         * @param[in] camera The camera that is relevant to the object's position.
         * @param[in] xPosition The x position of the object.
         * @param[in] xPadding How much padding should be applied when testing objects on the edges of the screen.
         * @return True if the element is on screen, false otherwise.
         */
        public static bool IsOnScreen(Camera camera, float xPosition, float xPadding = 0)
        {
            // Works only for orthographic cameras: the view width is twice orthographicSize times
            // the aspect ratio.
            float orthoSize = camera.orthographicSize * 2;
            float width = orthoSize * camera.aspect;

            // Padding shrinks the visible range from both sides, so a positive padding reports
            // edge objects as off screen.
            float rightSide = camera.transform.position.x + width / 2 - xPadding;
            float leftSide = camera.transform.position.x - width / 2 + xPadding;

            return leftSide <= xPosition && xPosition <= rightSide;
        }

        // Format: {0}_Stage{1}_{2}
        // Example: CelestiaLunaDreams_Stage1_Start
        public static string GetDialogObjectName(eOverworldNPCId npcId, int stageNumber, bool isFirstDialog)
        {
            string dialogSubstring = (isFirstDialog == true) ? DIALOG_OBJECT_START : DIALOG_OBJECT_END;

            string stringToReturn = string.Empty;

            // The FTUX flags are checked in order; the first one set decides the dialog and the
            // stage number is ignored for the fixed FTUX names.
            if (SaveManager.Instance.Hallway1FTUX == true)
            {
                #region FTUX
                // Pony reveal already seen? Play the farewell dialog.
                if (SaveManager.Instance.HasSeenDioramaPonyRevealFTUX == true)
                {
                    return string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, HALLWAY_1_FTUX_AFTER_PONY_REVEAL, DIALOG_OBJECT_START);
                }
                else
                {
                    // MysteryBoxAttemptCount not zero? This ain't FTUX anymore, and this is the first time they have seen ponies.
                    if (MysteryBoxProbabilityManager.Instance.MysteryBoxAttemptCount > 0)
                    {
                        // After a first mystery box attempt this gives names like
                        // "{npc}_Stage1FTUX_Start", built from the stage number with "FTUX"
                        // appended.
                        string ftuxFormat = stageNumber + "FTUX";
                        return string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, ftuxFormat, dialogSubstring);
                    }

                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, HALLWAY_1_FTUX_BEFORE_MYSTERY_BOX, DIALOG_OBJECT_START);
                }
                #endregion FTUX
            }
            else if (SaveManager.Instance.TwilightSparkleChallengeDialogFTUX == true)
            {
                // play this and only this dialog for Twilight Sparkle's FTUX Challenge!
                stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, FTUX_CHALLENGE_DIALOG, DIALOG_OBJECT_START);
            }
            else if (SaveManager.Instance.TwilightSparklePostChallengeFTUX == true)
            {
                // this is the event key for end in the indexer. This dialog should only play once, and then will transition into another dialog
                // at this point it is safe to not worry about first or last dialogs.
                stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, FTUX_CHALLENGE_DIALOG, DIALOG_OBJECT_END);
            }
            else
            {
                #region Discord
                // Discord Special dialog condition.
                if (npcId == eOverworldNPCId.DISCORD)
                {
                    // Discord returns an empty string once both its start and replay dialogs have
                    // played.
                    stringToReturn = GetDiscordDialogString((string)npcId);
                }
                else
                {
                #endregion Discord

                    // Default id (aka what "normally" happens in the game!)
                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, stageNumber, dialogSubstring);
                }
            }

            return stringToReturn;
        }

        /// <summary>
        /// Clears the saved seen flags for every FTUX dialog and every per-mission stage dialog, so
        /// each plays again.
        /// </summary>
        public static void ResetDialogs()
        {
            foreach (eOverworldNPCId npcId in eOverworldNPCId.ALL)
            {
                SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, "FoyerFTUX", DIALOG_OBJECT_START), false);
                SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, HALLWAY_1_FTUX_BEFORE_MYSTERY_BOX, DIALOG_OBJECT_START), false);
                SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, HALLWAY_1_FTUX_AFTER_PONY_REVEAL, DIALOG_OBJECT_START), false);
                SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, FTUX_CHALLENGE_DIALOG, DIALOG_OBJECT_START), false);
                SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, FTUX_CHALLENGE_DIALOG, DIALOG_OBJECT_END), false);
            }

            LocationData locationData = null;
            foreach(eLocationId locationId in eLocationId.ALL)
            {
                locationData = LocationManager.Instance.GetLocation(locationId);

                if (locationData != null)
                {
                    foreach(ChallengeEntityData challengeEntityData in locationData.AllChallengeEntityDatas)
                    {
                        for (int i = 0; i < challengeEntityData.MissionIds.Count; ++i)
                        {
                            // Stage indices here run from 0 to mission count minus 1.
                            SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, challengeEntityData.NPCId, i, DIALOG_OBJECT_START), false);
                            SaveManager.Instance.Save(string.Format(DIALOG_OBJECT_NAME_FORMAT, challengeEntityData.NPCId, i, DIALOG_OBJECT_END), false);
                        }
                    }
                }
            }
        }

        public static Bounds GetRendererBounds(this GameObject self)
        {
            Renderer[] renderers = self.GetComponentsInChildren<Renderer>();

            // Bounds start empty at the origin; they are replaced by the first enabled
            // non-particle renderer so the origin is not folded into the result.
            Bounds bounds = new Bounds();

            int i = 0;
            foreach (Renderer renderer in renderers)
            {
                if (renderer is ParticleSystemRenderer || renderer.enabled == false)
                {
                    ++i;
                    continue;
                }

                bounds = renderer.bounds;
                break;
            }

            // Picks up at the renderer used to seed the bounds; encapsulating it again has no
            // effect. With no usable renderer the empty bounds at the origin are returned.
            for (; i < renderers.Length; ++i)
            {
                if (renderers[i] is ParticleSystemRenderer || renderers[i].enabled == false)
                {
                    continue;
                }

                bounds.Encapsulate(renderers[i].bounds);
            }

            return bounds;
        }

        #region FTUX Dialog Chain Assignment
        #region Discord Character Dialog Chain Assignment
        /// <summary>
        /// Reading this has side effects: it advances the saved counters and marks the dialog as
        /// played, so it must be called only when the dialog is about to be shown.
        /// </summary>
        private static string GetDiscordDialogString(string npcId)
        {
            string stringToReturn = string.Empty;

            int dialogIterator = 0;
            if (DiscordEventProgression.Instance.HasPlayedStartDialog == false)
            {
                dialogIterator = DiscordEventProgression.Instance.DiscordStartDialogCount;

                if (dialogIterator == 0)
                {
                    // first appearance, play the first appearance dialog.
                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, DISCORD_FIRST_APPEARANCE_DIALOG, DIALOG_OBJECT_START);

                    // iterate the first start dialog count.
                    DiscordEventProgression.Instance.DiscordStartDialogCount += 1;
                }
                else if (dialogIterator <= DISCORD_START_DIALOG_COUNT)
                {
                    // not the first appearance, play one of Discord's stock dialogs.
                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, DISCORD_EVENT_START_DIALOG + dialogIterator, DIALOG_OBJECT_START);

                    // iterate the dialog count.
                    DiscordEventProgression.Instance.DiscordStartDialogCount += 1;
                }
                else
                {
                    // Choose a random dialog for now
                    dialogIterator = UnityEngine.Random.Range(1, DISCORD_START_DIALOG_COUNT);
                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, DISCORD_EVENT_START_DIALOG + dialogIterator, DIALOG_OBJECT_START);
                }

                // Once we've played the start dialog, set that bool.
                DiscordEventProgression.Instance.HasPlayedStartDialog = true;
            }
            else if (DiscordEventProgression.Instance.HasPlayedReplayDialog == false && DiscordEventProgression.Instance.PlayCount >= 1)
            {
                dialogIterator = DiscordEventProgression.Instance.DiscordReplayDialogCount;

                // The replay counter is not special-cased at 0, so its first value decides the
                // first replay name used.
                if (dialogIterator <= DISCORD_REPLAY_DIALOG_COUNT)
                {
                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, DISCORD_REPLAY_DIALOG + dialogIterator, DIALOG_OBJECT_START);
                    DiscordEventProgression.Instance.DiscordReplayDialogCount++;
                }
                else
                {
                    // Choose a random dialog for now
                    dialogIterator = UnityEngine.Random.Range(1, DISCORD_REPLAY_DIALOG_COUNT);
                    stringToReturn = string.Format(DIALOG_OBJECT_NAME_FORMAT, npcId, DISCORD_REPLAY_DIALOG + dialogIterator, DIALOG_OBJECT_START);
                }

                // Once we've played the replay dialog, set that bool.
                DiscordEventProgression.Instance.HasPlayedReplayDialog = true;
            }

            return stringToReturn;
        }
        #endregion Discord Character Dialog Chain Assignment
        #endregion FTUX Dialog Chain Assignment
    }
}
