using TelraTia.Voiceovers.VoiceoverResources;
using System;

namespace PocketPonies.Map.FTUX
{
	/// <summary>
	/// The map scene's voice-over handler: voices the map tour's closing line, which MapFTUXController
	/// fires with the tour's done callback.
	/// </summary>
	public class MapFTUXVOEventHandler : VoiceoverEventHandler
	{
		protected override void Awake()
		{
			base.Awake();
			GameEvents.Register(GameEvent.OnMapFTUXEnd, this);
		}

		protected void OnDestroy()
		{
			GameEvents.Unregister(GameEvent.OnMapFTUXEnd, this);
		}

		/// <summary>
		/// Must match the registered event name; the first argument is the callback for when the line finishes.
		/// </summary>
		private void OnMapFTUXEnd(object sender, params object[] args)
		{
			Action<VoiceoverResource> callback = null;
			if (args.Length > 0)
			{
				callback = GetVOCallback(args[0]);
			}
			PlayVO(GetVoiceoverResource(VoiceoverResourcesData.FTUX_MAP_ICONS), null, callback);
		}
	}
}
