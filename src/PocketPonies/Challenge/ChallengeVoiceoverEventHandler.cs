/*
 * Plays tutorial voiceovers during a challenge in response to thirteen game events, registered in
 * Awake and unregistered in OnDestroy with matching lists. Most handlers map their event to one
 * fixed voiceover key. The new-game-piece handler instead looks the piece type up in a static
 * table. Handlers that take a completion callback read it from the argument array and pass it to
 * the inherited PlayVO along with the resource. The new-game-piece handler also invokes that
 * callback itself, with null, when the piece has no entry. Two handlers have empty bodies because
 * those steps have no voiceover.
 */
using TelraTia.Voiceovers.VoiceoverResources;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PocketPonies.Challenge
{
    public class ChallengeVoiceoverEventHandler : VoiceoverEventHandler
    {
        #region CONST
        /// <summary>
        /// Maps a game piece type name, as sent with OnNewGamePieceFtux, to the key of its
        /// introduction voiceover. Lookups are exact, case-sensitive string matches. The three bomb
        /// variants share one key, so another bomb shape needs only a new entry pointing at
        /// FTUX_BOMB.
        /// </summary>
        private static readonly Dictionary<string, string> NEW_GAME_PIECE_VOS = new Dictionary<string, string>()
        {
            {    "Parasprite",     "FTUX_11_TARGETS"         },
            {    "Blocker",        "FTUX_30_BLOCKERS"        },
            {    "Freezer",        "FTUX_FREEZER_ALT"        },
            {    "Healer",         "FTUX_HEALER_ALT"         },
            {    "Shooter",        "FTUX_SHOOTER_ALT"        },
            {    "SuperBlocker",   "FTUX_31_SUPER_BLOCKERS"  },
            {    "SuperFreezer",   "FTUX_SUPER_FREEZER_ALT"  },
            {    "SuperHealer",    "FTUX_SUPER_HEALTER_ALT"  },
            {    "SuperShooter",   "FTUX_SUPER_SHOOTER_ALT"  },
            {    "BombFourWay",    "FTUX_BOMB"               },
            {    "BombHorizontal", "FTUX_BOMB"               },
            {    "BombVertical",   "FTUX_BOMB"               },
            {    "WallBrown",      "FTUX_WALL_BROWN"         },
            {    "WallSilver",     "FTUX_WALL_SILVER"        },
            {    "TreasureChest",  "FTUX_15_CHEST"           }
        };
        #endregion

        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
            // Every event registered here has a private handler of the same name below and a
            // matching Unregister call in OnDestroy.
            GameEvents.Register(GameEvent.OnPonyIntroFtux, this);
            GameEvents.Register(GameEvent.OnNewGamePieceFtux, this);
            GameEvents.Register(GameEvent.On2ndPonyFtux, this);
            GameEvents.Register(GameEvent.OnAimFtux, this);
            GameEvents.Register(GameEvent.OnSpecialButtonFtux, this);
            GameEvents.Register(GameEvent.OnClockIntroFtux, this);
            GameEvents.Register(GameEvent.OnSameElementEnemyFtux, this);
            GameEvents.Register(GameEvent.OnSameElementPonyFtux, this);
            GameEvents.Register(GameEvent.OnFrontLineAttackFtux, this);
            GameEvents.Register(GameEvent.OnGrindingReminderFTUX, this);
            GameEvents.Register(GameEvent.OnLevelingFtux, this);
            GameEvents.Register(GameEvent.OnDiscordTallyFTUX, this);
            GameEvents.Register(GameEvent.OnDiscordTimerFTUX, this);
        }

        private void OnDestroy()
        {
            GameEvents.Unregister(GameEvent.OnPonyIntroFtux, this);
            GameEvents.Unregister(GameEvent.OnNewGamePieceFtux, this);
            GameEvents.Unregister(GameEvent.On2ndPonyFtux, this);
            GameEvents.Unregister(GameEvent.OnAimFtux, this);
            GameEvents.Unregister(GameEvent.OnSpecialButtonFtux, this);
            GameEvents.Unregister(GameEvent.OnClockIntroFtux, this);
            GameEvents.Unregister(GameEvent.OnSameElementEnemyFtux, this);
            GameEvents.Unregister(GameEvent.OnSameElementPonyFtux, this);
            GameEvents.Unregister(GameEvent.OnFrontLineAttackFtux, this);
            GameEvents.Unregister(GameEvent.OnGrindingReminderFTUX, this);
            GameEvents.Unregister(GameEvent.OnLevelingFtux, this);
            GameEvents.Unregister(GameEvent.OnDiscordTallyFTUX, this);
            GameEvents.Unregister(GameEvent.OnDiscordTimerFTUX, this);
        }
        #endregion

        #region GameEvent Handling
        private void OnPonyIntroFtux(object sender, params object[] args)
        {
            // A present first argument is cast straight to the callback type, so any other type
            // throws InvalidCastException. A null argument is allowed and means no callback.
            Action<VoiceoverResource> callback = args.Length > 0 ? (Action<VoiceoverResource>)args[0] : null;
            PlayVO(GetVoiceoverResource("FTUX_11_PONY_POSTION"), null, callback);
        }

        private void OnNewGamePieceFtux(object sender, params object[] args)
        {
            // Argument 0 is the piece type, read through ToString, so any object whose text
            // matches a table key works; for example, the text Blocker selects FTUX_30_BLOCKERS.
            // Argument 1 is the optional callback. A null argument 0 throws NullReferenceException
            // at ToString.
            string typeKey = args.Length > 0 ? args[0].ToString() : string.Empty;
            Action<VoiceoverResource> callback = args.Length > 1 ? (Action<VoiceoverResource>)args[1] : null;

            // The emptiness check runs before ContainsKey, which throws ArgumentNullException on a
            // null key. An unmatched type skips playback entirely.
            if (!string.IsNullOrEmpty(typeKey) && NEW_GAME_PIECE_VOS.ContainsKey(typeKey))
            {
                PlayVO(GetVoiceoverResource(NEW_GAME_PIECE_VOS[typeKey]), null, callback);
            }
            else if (callback != null)
            {
                // A missing or unknown piece type still invokes the callback, passing null, so the
                // caller's continuation runs even though nothing plays.
                callback(null);
            }
        }

        private void On2ndPonyFtux(object sender, params object[] args)
        {
            PlayVO(GetVoiceoverResource("FTUX_26_SELECT_OTHER_PONY"), null, null);
        }

        private void OnAimFtux(object sender, params object[] args)
        {
            PlayVO(GetVoiceoverResource("FTUX_12_AIM_FIRE"), null, null);
        }

        private void OnClockIntroFtux(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = args.Length > 0 ? (Action<VoiceoverResource>)args[0] : null;
            PlayVO(GetVoiceoverResource("FTUX_CLOCK_TIMER"), null, callback);
        }

        private void OnSpecialButtonFtux(object sender, params object[] args)
        {
            PlayVO(GetVoiceoverResource("FTUX_SPECIAL_USE"), null, null);
        }

        private void OnSameElementEnemyFtux(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = args.Length > 0 ? (Action<VoiceoverResource>)args[0] : null;
            PlayVO(GetVoiceoverResource("FTUX_22_ENEMY_COLORS1"), null, callback);
        }

        private void OnSameElementPonyFtux(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = args.Length > 0 ? (Action<VoiceoverResource>)args[0] : null;
            PlayVO(GetVoiceoverResource("FTUX_SPECIAL_FILL"), null, callback);
        }

        private void OnFrontLineAttackFtux(object sender, params object[] args)
        {
            Action<VoiceoverResource> callback = args.Length > 0 ? (Action<VoiceoverResource>)args[0] : null;
            PlayVO(GetVoiceoverResource("FTUX_24_ENEMY_ATTACK"), null, callback);
        }

        private void OnGrindingReminderFTUX(object sender, params object[] args)
        {
            PlayVO(GetVoiceoverResource("FTUX_GRINDING_INGAME"), null, null);
        }

        private void OnLevelingFtux(object sender, params object[] args)
        {
            // Unlike the other callback handlers in this class, this one converts argument 0
            // through the inherited GetVOCallback rather than by a direct cast.
            Action<VoiceoverResource> callback = args.Length > 0 ? GetVOCallback(args[0]) : null;
            PlayVO(GetVoiceoverResource("FTUX_LEVELING_LOWER_PONIES"), null, callback);
        }

        private void OnDiscordTallyFTUX(object sender, params object[] args)
        {
            // This ftux doesn't need a vo.
        }

        private void OnDiscordTimerFTUX(object sender, params object[] args)
        {
            // This ftux doesn't need a vo.
        }
        #endregion
    }
}
