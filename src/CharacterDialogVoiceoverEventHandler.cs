/*
 * Plays character dialog voiceovers for first-time-user steps and dialog bubbles in response to
 * game events. Awake registers this handler for seven events and OnDestroy unregisters the same
 * seven, so the two lists must change together when an event is added or removed. Each private
 * handler shares its name with one of those events. Each handler turns its argument array into a
 * voiceover key and an optional completion callback, then calls the inherited PlayVO.
 */
using TelraTia.Voiceovers.VoiceoverResources;
using System;

public class CharacterDialogVoiceoverEventHandler : VoiceoverEventHandler
{
    #region MonoBehavior
    protected override void Awake()
    {
        base.Awake();

        GameEvents.Register(GameEvent.OnEarnEnoughGoldStarsFTUX, this);
        GameEvents.Register(GameEvent.OnFirstMasterPanelRevealFTUX, this);
        GameEvents.Register(GameEvent.OnRankUpForMasterFTUX, this);
        GameEvents.Register(GameEvent.OnShowGrindingPanelFTUX, this);
        GameEvents.Register(GameEvent.OnLockedPanelButtonFire, this);
        GameEvents.Register(GameEvent.OnDialogBubbleShown, this);
        GameEvents.Register(GameEvent.OnDiscordBitsFTUXVOFinished, this);
    }

    protected void OnDestroy()
    {
        GameEvents.Unregister(GameEvent.OnEarnEnoughGoldStarsFTUX, this);
        GameEvents.Unregister(GameEvent.OnFirstMasterPanelRevealFTUX, this);
        GameEvents.Unregister(GameEvent.OnRankUpForMasterFTUX, this);
        GameEvents.Unregister(GameEvent.OnShowGrindingPanelFTUX, this);
        GameEvents.Unregister(GameEvent.OnLockedPanelButtonFire, this);
        GameEvents.Unregister(GameEvent.OnDialogBubbleShown, this);
        GameEvents.Unregister(GameEvent.OnDiscordBitsFTUXVOFinished, this);
    }
    #endregion

    #region GameEvent Handling
    private void OnEarnEnoughGoldStarsFTUX(object sender, params object[] args)
    {
        PlayVO(GetVoiceoverResource("FTUX_GOLD_STAR_MYSTERY_BOX"), null, null);
    }
    private void OnFirstMasterPanelRevealFTUX(object sender, params object[] args)
    {
        // A first argument, when present, is cast directly to Action<VoiceoverResource>, so it
        // must be that delegate type or null. Any other type throws InvalidCastException. Unlike
        // the rank-up and grinding handlers, this one does not go through GetVOCallback.
        Action<VoiceoverResource> callback = args.Length > 0 ? (Action<VoiceoverResource>)args[0] : null;
        PlayVO(GetVoiceoverResource("FTUX_POCKET_PONY_MASTERS"), null, callback);
    }
  
    private void OnDiscordBitsFTUXVOFinished(object sender, params object[] args)
    {
        //There is no VO for this FTUX
    }

    private void OnRankUpForMasterFTUX(object sender, params object[] args)
    {
        Action<VoiceoverResource> callback = null;
        if (args.Length > 0)
        {
            // The raw argument is converted by the inherited GetVOCallback rather than by a direct
            // cast. With no argument, the voiceover plays with no callback.
            callback = GetVOCallback(args[0]);
        }

        PlayVO(GetVoiceoverResource("FTUX_RANK_UP_MASTER"), null, callback);
    }

    private void OnShowGrindingPanelFTUX(object sender, params object[] args)
    {
        Action<VoiceoverResource> callback = null;
        if (args.Length > 0)
        {
            callback = GetVOCallback(args[0]);
        }

        PlayVO(GetVoiceoverResource("FTUX_GRINDING_REWARDS"), null, callback);
    }

    private void OnLockedPanelButtonFire(object sender, params object[] args)
    {
        if (args.Length > 0)
        {
            // The first argument is itself the voiceover key and must be a string. With no
            // argument, nothing plays.
            PlayVO(GetVoiceoverResource((string)args[0]), null, null);
        }
    }

    private void OnDialogBubbleShown(object sender, params object[] args)
    {
        if (args.Length > 0)
        {
            VoiceoverResource voice = GetVoiceoverResource((string)args[0]);

            // Unlike the other handlers, a key that yields no resource is skipped here rather than
            // being passed to PlayVO as null.
            if (voice != null)
            {
                PlayVO(voice, null, null);
            }
        }
    }
    #endregion
}
