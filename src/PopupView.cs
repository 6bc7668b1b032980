/// <summary>
/// Holds back a view's opened and closed notifications until a child PopupBounceEffect, if one
/// exists, finishes bouncing in or out. OnViewLoaded finds that effect and subscribes the handlers.
/// The sealed OnViewOpened and OnViewClosed call the popup hooks directly only when no effect was
/// found; otherwise the first bounce-in and last bounce-out events do. Each handler unsubscribes
/// itself when it runs, so each fires at most once per subscription, and overrides must call base
/// to reach View's hooks and that unsubscription.
/// </summary>
public class PopupView : View {

	protected const float FADE_TIME = 0.5f;

	private PopupBounceEffect m_BounceEffect;

	#region Public functions
	public PopupView() {
	}

	public override void OnViewLoaded(System.Collections.Generic.Dictionary<string, object> parameters) {
		base.OnViewLoaded(parameters);
		SetupBounceEffect();
	}

	#endregion

	#region Protected methods

	protected sealed override void OnViewOpened() {// Final override so derived classes don't try to call View.OnViewOpened
		if(m_BounceEffect == null) {
			OnPopupViewOpened();
		}
	}
	protected sealed override void OnViewClosed() {// Final override so derived classes don't try to call View.OnViewClosed
		if(m_BounceEffect == null) {
			OnPopupViewClosed();
		}
	}

	protected virtual void OnPopupViewOpened() {
		if(m_BounceEffect != null) {
			m_BounceEffect.OnFirstBounceInDone -= OnPopupViewOpened;
		}
		base.OnViewOpened();
	}

	protected virtual void OnLastBounceInDone() {
		if(m_BounceEffect != null) {
			m_BounceEffect.OnLastBounceInDone -= OnLastBounceInDone;
		}
	}

	protected virtual void OnFirstBounceOutDone() {
		if(m_BounceEffect != null) {
			m_BounceEffect.OnFirstBounceOutDone -= OnFirstBounceOutDone;
		}
	}

	protected virtual void OnPopupViewClosed() {
		if(m_BounceEffect != null) {
			m_BounceEffect.OnLastBounceOutDone -= OnPopupViewClosed;
		}
		base.OnViewClosed();
	}

	private void SetupBounceEffect() {
		m_BounceEffect = GetComponentInChildren<PopupBounceEffect>();
		if(m_BounceEffect != null) {
			m_BounceEffect.OnFirstBounceInDone += OnPopupViewOpened;
			m_BounceEffect.OnLastBounceInDone += OnLastBounceInDone;
			m_BounceEffect.OnFirstBounceOutDone += OnFirstBounceOutDone;
			m_BounceEffect.OnLastBounceOutDone += OnPopupViewClosed;
		}
	}
	#endregion
}
