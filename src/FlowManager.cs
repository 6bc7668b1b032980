using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Mono.Xml;
using PocketPonies.Upsell;
using TelraTia.BelnoTra.Views;
using TelraTia.BelnoTra.Views.Dialogs;
using TelraTia.BelnoTra.Views.Dialogs.Legacy_BelnoTra_Integration;
using TelraTia.BelnoTra.Views.Transitions.Loading;
using TelraTia.StoryEditor;

/// <summary>
/// Main class to display/quit views and trigger actions.
/// </summary>
public class FlowManager : Subject
{
  private const string QUAREMEX_TAG = "FlowManager";
  private const string DEFAULT_FLOW_RESOURCE_PATH = "XML/Flow";
  
  #region Depth Constants
  public const float LOADING_DEPTH = -75;
  public const float POPUP_DEPTH = -3.0f;
  public const float POPUP_DEPTH_OFFSET = -1.0f;
  public const float OVERLAY_DEPTH = -2.9f;
  public const float OVERLAY_OFFSET = 1.0f;
  #endregion
  
  #region Depth
  private static float m_LoadingDepth = LOADING_DEPTH;
  private static float m_PopupDepth = POPUP_DEPTH;
  private static float m_PopupDepthOffset = POPUP_DEPTH_OFFSET;
  private static float m_OverlayDepth = OVERLAY_DEPTH;
  private static float? m_OverlayOffset = null;
  #endregion
  
  #region SCRIPT MESSAGE CONSTANTS
  public const string SCRIPT_NAME = "FlowManager";
  #endregion
  
  #region TIMED UPSELL TYPES
  static readonly List<UpsellView.eUpsellType> TIMED_UPSELL_TYPES = new List<UpsellView.eUpsellType>() {UpsellView.eUpsellType.BOOST_UPSELL_TIMED};
  #endregion
  
  public delegate void BackButtonPressed();
  public delegate void OrientationChanged( ScreenOrientation orientation );
  public delegate void OnViewDisplayed();
  
  #region Private/Protected fields
  
	public struct sFlowManagerXMLData {
    public Dictionary<string, ViewNode> views;
    public Dictionary<string, ActionNode> flowActions;
  }
  
  protected Dictionary<string, ViewNode> m_Views = new Dictionary<string, ViewNode>();
  protected ViewStack m_ViewStack = new ViewStack();
  protected ViewStack m_ViewToPopStack = new ViewStack();
  protected Stack m_OverlayStack = new Stack();
  protected Dictionary<string, ActionNode> m_FlowActions = new Dictionary<string, ActionNode>();

  private bool m_IsTriggeringAction = false;
  private bool m_IsLoading = false;
  private OnViewDisplayed m_OnFinishLauching = null;
  private OnViewDisplayed m_CurrentOnViewDisplayedDelegate = null;
  private ActionNode m_CurrentActionNode = null;
  private LoadSceneMode m_CurrentLoadSceneMode;
  private string m_ActionOnLaunch = null;
  private Dictionary<string, object> m_ActionParamOnLaunch = null;

  private int m_NbClosingViews = 0;
  private int m_NbOpeningViews = 0;

  private string m_InitialViewKey = null;
  
  private bool m_IsAndroidBackButtonEnabled = true;
  
  #endregion

	#region Public API Calls

  /// <summary>
  /// Is the flow manager currently triggering an action or doing operations on views.
  /// </summary>
  public bool IsBusy
  {
    get { return m_IsTriggeringAction || m_IsLoading || m_NbClosingViews > 0 || m_NbOpeningViews > 0; }
  }

  /// <summary>
  /// The current top view.
  /// </summary>
  public View CurrentView { get { return m_ViewStack.Peek(); } }
  
  public string LastActiveViewKey { get; private set; }
  public string LastUsedActionKey { get; private set; }

  /// <summary>
  /// Gets the current view node.
  /// </summary>
  /// <value>
  /// The current view node.
  /// </value>
  public ViewNode CurrentViewNode
  {
    get
    {
      ViewNode _node = null;
      View _view = CurrentView;

      if (_view != null && m_Views.ContainsKey(_view.Key))
      {
        _node = m_Views[_view.Key];
      }

      return _node;
    }
  }

  /// <summary>
  /// The singleton Instance.
  /// </summary>
  public static FlowManager Instance
  {
    get
    {
      if (m_Instance == null)
      {
        GameObject _instanceGO = GameObject.Find(SCRIPT_NAME);

        if (_instanceGO != null)
        {
          m_Instance = _instanceGO.GetComponent<FlowManager>();
        }

        if (m_Instance == null)
        {
          m_Instance = new GameObject(SCRIPT_NAME).AddComponent<FlowManager>();
          DontDestroyOnLoad( m_Instance.gameObject );
        }
      }

      return m_Instance;
    }
  }

  /// <summary>
  /// Whether the Instance is null or the Instance hasn't been created yet.
  /// </summary>
  public static bool IsInstanceNull { get { return ( m_Instance == null ); } }
  
  private static FlowManager m_Instance = null;

  /// <summary>
  /// Are the touches ignored during an action is being triggered.
  /// </summary>
  [SerializeField]
  [Tooltip( "Are the touches ignored during an action is being triggered." )]
  private bool m_IsIgnoringTouches = true;
  public bool IsIgnoringTouches
  {
    get { return m_IsIgnoringTouches; }
    set { m_IsIgnoringTouches = value; }
  }

  private event Action m_OnLoadingScreenHidden;
  private event Action m_OnLoadingScreenShown;
	
  /// <summary>
  /// Called when the loading is hidden.
  /// </summary>
  public Action OnLoadingScreenHidden
  {
    get { return m_OnLoadingScreenHidden; }
    set { m_OnLoadingScreenHidden = value; }
  }

  /// <summary>
  /// Called when the loading is shown.
  /// </summary>
  public Action OnLoadingScreenShown
  {
    get { return m_OnLoadingScreenShown; }
    set { m_OnLoadingScreenShown = value; }
  }

  /// <summary>
  /// Enable/Disable the BackButton.
  /// </summary>
  public bool IsAndroidBackButtonEnabled
  {
    get { return m_IsAndroidBackButtonEnabled; }
    set { m_IsAndroidBackButtonEnabled = value; }
  }
  
  private BackButtonPressed m_OnBackButtonPressed = delegate {}; 
  public BackButtonPressed OnBackButtonPressed
  {
    get { return m_OnBackButtonPressed != null ? m_OnBackButtonPressed : delegate{}; }
    // The same delegate is never added twice; assigning null clears the handler.
    set { if ( value == null || m_OnBackButtonPressed == null || !m_OnBackButtonPressed.GetInvocationList().Contains(value) ) m_OnBackButtonPressed = value; }
  }

  private OrientationChanged m_OnOrientationChanged = delegate {}; 
  public OrientationChanged OnOrientationChanged
  {
    get { return m_OnOrientationChanged != null ? m_OnOrientationChanged : delegate{}; }
    set { if ( value == null || m_OnOrientationChanged == null || !m_OnOrientationChanged.GetInvocationList().Contains(value) ) m_OnOrientationChanged = value; }
  }
  
  /// <summary>
  /// Returns the current LoadingScreen (just in case you need it).
  /// </summary>
  public LoadingScreen LoadingScreen
  {
    get { return m_LoadingScreen; }
  }


  /// <summary>
  /// Allows setting a LoadingScreen prefab to use as the loading screen, useful for having custom loading screens per app.
  /// (does not look at current loading screen / loading screen instance, will instantiate and overwrite any existing screen)
  /// </summary>
  /// <value>The loading prefab.</value>
  /// <remarks>
  /// This must be a prefab of a GameObject with a LoadingScreen component attached.
  /// </remarks>
  public LoadingScreen LoadingScreenPrefab
  {
    set { this.m_LoadingPrefab = value; }
  }
  
  /// <summary>
  /// Allows setting a the prefab to use as the overlay (semi-transparent plane) behind popups.
  /// </summary>
  /// <value>The overlay prefab.</value>
  /// <remarks>
  /// Should only be called before Initalize() or Launch().
  /// </remarks>
  public GameObject OverlayPrefab
  {
    set { this.m_OverlayPrefab = value; }
  }
  
  /// <summary>
  /// The prefab to use as the loading screen.
  /// </summary>
  [SerializeField]
  [Tooltip( "The prefab to use as the loading screen." )]
  private LoadingScreen m_LoadingPrefab = null;
  
  /// <summary>
  /// The instance of the loading screen. If no prefab, it will check if the instance already exist.
  /// </summary>
  [SerializeField]
  [Tooltip( "The instance of the loading screen. If no prefab, it will check if the instance already exist." )]
  private LoadingScreen m_LoadingScreen = null;
  
  /// <summary>
  /// The prefab to use as the overlay (semi-transparent plane) behind the popups.
  /// </summary>
  [SerializeField]
  [Tooltip( "The prefab to use as the overlay (semi-transparent plane) behind the popups." )]
  private GameObject m_OverlayPrefab = null;

  /// <summary>
  /// The instance of the overlay. If no prefab, it will check if the instance already exist.
  /// </summary>
  [Tooltip( "The instance of the overlay. If no prefab, it will check if the instance already exist." )]
  [SerializeField]
  private GameObject m_OverlayInstance = null;
  
	#endregion

  #region MonoBehavior calls

  protected virtual void Awake()
  {
    LastActiveViewKey = string.Empty;
  }

  protected void Update()
  {
    if ( IsAndroidBackButtonEnabled && Input.GetKeyUp( KeyCode.Escape ) )
    {
      OnAndroidBackButton();
    }
  }
  
  protected override void OnDestroy()
  {
    base.OnDestroy();
    StopAllCoroutines();
    m_Instance = null;
  }

  #endregion

  #region Loading

  private const string No_Button_Key = "CANCEL_BUTTON_MSG";
  private const string Yes_Button_Key = "CONFIRM_BUTTON_MSG";
  private const string NO_INTERNET_POPUP_MSG_KEY = "NO_INTERNET2_POPUP_MSG_2";
  private const string NO_INTERNET_POPUP_TITLE_KEY = "NO_INTERNET2_POPUP_MSG";
  private const string NO_INTERNET_POPUP_CONFIRM_BUTTON = "CONFIRM_BUTTON_MSG";
  private const string CONFIRM_BUTTON_MSG_KEY = "CONFIRM_BUTTON_MSG";
  public const string SCREENSHOT_TRANSITION_END = "SCREENSHOT_END";
  public const string SCREENSHOT_TRANSITION_START = "SCREENSHOT_START";
  private const string GO_TO_UPSELL_POPUP = "GO_TO_UPSELL_POPUP";
  private const string GO_TO_UPSELL_POPUP_TIMED = "GO_TO_UPSELL_POPUP_TIMED";
  
  /// <summary>
  /// Reads depths, actions and views from a Resources TextAsset. Any exception, including a missing
  /// file, leaves both dictionaries null in the returned struct, so callers assigning them get null
  /// maps.
  /// </summary>
  public static sFlowManagerXMLData Load( string path)
  {
    var data = new sFlowManagerXMLData();
		Dictionary<string, ViewNode> views = new Dictionary<string, ViewNode>();
    Dictionary<string, ActionNode> actions = new Dictionary<string, ActionNode>();
    
    try
    {
      TextAsset _xml = Resources.Load( path ) as TextAsset;
			SecurityParser theParser = new SecurityParser();
			theParser.LoadXml( _xml.text );
			var flowXML = theParser.ToXml();

      // Depths
      if ( !string.IsNullOrEmpty( flowXML.Attribute( "loadingDepth" ) ) )
        m_LoadingDepth = float.Parse( flowXML.Attribute( "loadingDepth" ), CultureInfo.InvariantCulture );

      if ( !string.IsNullOrEmpty( flowXML.Attribute( "popupDepth" ) ) )
        m_PopupDepth = float.Parse( flowXML.Attribute( "popupDepth" ), CultureInfo.InvariantCulture );

      if ( !string.IsNullOrEmpty( flowXML.Attribute( "popupDepthOffset" ) ) )
        m_PopupDepthOffset = float.Parse( flowXML.Attribute( "popupDepthOffset" ), CultureInfo.InvariantCulture );

      if ( !string.IsNullOrEmpty( flowXML.Attribute( "overlayDepth" ) ) )
        m_OverlayDepth = float.Parse( flowXML.Attribute( "overlayDepth" ), CultureInfo.InvariantCulture );

      if ( !string.IsNullOrEmpty( flowXML.Attribute( "overlayOffset" ) ) )
        m_OverlayOffset = float.Parse( flowXML.Attribute( "overlayOffset" ), CultureInfo.InvariantCulture );

      // Actions
      var _actions = flowXML.GetElementsByTagName( "action" );
      foreach ( SecurityElement action in _actions )
      {
        ActionNode actionModel = ReadActionNodeFromXml( action );

        // Duplicate action keys keep the first definition; later ones are logged and skipped.
        if ( actions.ContainsKey( actionModel.Key ) )
        {
          Debug.Log( "An action with the key " + actionModel.Key + " already exists in the FlowManager" );
        }
        else
        {
          actions.Add( actionModel.Key, actionModel );
        }
      }
      
      // Views
      var _views = flowXML.GetElementsByTagName( "view" );
      List<SecurityElement> removeList = new List<SecurityElement>();
			
			// Views with a "base" are resolved in passes: a view is added only once its base is
			// present, so definition order in the file does not matter. Example: C based on B
			// based on A takes up to three passes.
			while( _views.Count > 0 )
			{
				removeList.Clear();
        foreach ( SecurityElement view in _views )
        {
					ViewNode viewModel = null;
          string bases = view.Attribute( "base" );
          if ( String.IsNullOrEmpty( bases ) )
            viewModel = new ViewNode( view );
					else if ( views.ContainsKey(bases) )
          	viewModel = new ViewNode( view, views[bases] );
					else
						continue;
   
          // A duplicate key is never removed from _views, so it is retried each pass and only the
          // "no more views" error ends the loop.
          if ( views.ContainsKey( viewModel.Key ) )
          {
            Debug.LogWarning("A view with the key " + viewModel.Key + " already exists");
          }
          else
          {
            views.Add( viewModel.Key, viewModel );
						removeList.Add(view);
          }
        }

				// A pass that adds nothing means the remaining bases are missing or circular; the
				// loop stops and those views are left out.
				if(removeList.Count > 0)
				{
					foreach(SecurityElement element in removeList)
						_views.Remove(element);
				}
				else
				{
					Debug.LogError("There are remaining views to be added, however no more views can be qualified. Fix your"
               + " inheritance hierarchies!");
          break;
				}
			}
    }
    catch(Exception e)
    {
        Debug.Log(e.ToString());
        return data;
    }
    data.views = views;
    data.flowActions = actions;
		return data;
  }

  protected static ActionNode ReadActionNodeFromXml( SecurityElement action )
  {
    string _key = action.Attribute( "key" );
    string _view = action.Attribute( "view" );

    bool _loading = false;
    bool _popup = false;
    bool _reload = false;
    // Reposition and overlay default to true when the attribute is absent; the others default to
    // false.
    bool _reposition = true;
    bool _overlay = true;
    bool _unstackAllPopup = false;
    bool _unstackPreviousPopup = false;
    
    if ( action.Attribute( "loading" ) != null )
      _loading = Boolean.Parse( action.Attribute( "loading" ) );

    // The unstack attributes are read only for popups, and UnstackAllPopup takes precedence;
    // UnstackPreviousPopup is ignored when both are present.
    if ( action.Attribute( "popup" ) != null ) {
      _popup = Boolean.Parse( action.Attribute( "popup" ) );
	  if (action.Attribute( "unstackAllPopup" ) != null)
		  _unstackAllPopup = Boolean.Parse( action.Attribute( "unstackAllPopup" ) );
	  else if ( action.Attribute( "unstackPreviousPopup" ) != null )
		  _unstackPreviousPopup = Boolean.Parse( action.Attribute( "unstackPreviousPopup" ) );
	}
    
    if ( action.Attribute( "reload" ) != null )
      _reload = Boolean.Parse( action.Attribute( "reload" ) );

    if ( action.Attribute( "reposition" ) != null )
      _reposition = Boolean.Parse( action.Attribute( "reposition" ) );

    if ( action.Attribute( "overlay" ) != null )
      _overlay = Boolean.Parse( action.Attribute( "overlay" ) );

    
    ActionNode actionModel = new ActionNode( _key, _view, _loading, _popup, _reload, _reposition, _overlay, 
	  										_unstackAllPopup, _unstackPreviousPopup );

    // Parameters
    ArrayList parameters = action.GetElementsByTagName( "parameter" );

    if ( parameters != null )
    {
      foreach ( SecurityElement parameter in parameters )
      {
        actionModel.AddParameter(
            parameter.Attribute( "key" ),
            parameter.ParameterValue()
            );
      }
    }

    return actionModel;
  }
  
  /// <summary>
  /// Initializes this instance.
  /// </summary>
  /// <param name="path">The path to the XML (optional).</param>
  /// <param name="initialViewKey">The key of the first view to display (optional).</param>
  public void Initialize( string path = DEFAULT_FLOW_RESOURCE_PATH, string initialViewKey = null )
  {
    if ( !string.IsNullOrEmpty( path ) )
    { 
      var flowManager = FlowManager.Load(path);
      m_Views = flowManager.views;
      m_FlowActions = flowManager.flowActions;
      m_IsTriggeringAction = false;
      m_IsLoading = false;
    }

    if ( !string.IsNullOrEmpty( initialViewKey ) )
    {
      m_InitialViewKey = initialViewKey;
    }
  }

  /// <summary>
  /// Launches this instance.
  /// </summary>
  public void Launch()
  {
    // Requires Initialize with an initial view key; an unknown key is silently ignored.
    if ( !string.IsNullOrEmpty( m_InitialViewKey ) )
    {
      var actionNode = new ActionNode(
        action: null,
        view: m_InitialViewKey,
        loading: false,
        popup: false,
        reload: false,
        reposition: true,
        overlay: false,
	    unstackAllPopup: false,
        unstackPreviousPopup: false
      );

      if ( m_Views.ContainsKey( m_InitialViewKey ) )
      {
        m_CurrentOnViewDisplayedDelegate = null;
        StartCoroutine( DisplayView( actionNode, null, null, LoadSceneMode.Additive ) );
      }
    }
    else
    {
      Debug.LogError( "Cannot launch flow. m_InitialViewKey is null/empty. Was Initialize() called?" );
    }
  }

  /// <summary>
  /// Launches this instance.
  /// </summary>
  /// <param name="path">Path.</param>
  /// <param name="initialViewKey">Initial view key.</param>
  /// <param name="useLoading">If set to <c>true</c> useLoading.</param>
  public void Launch( string path, string initialViewKey, bool useLoading = true )
  {
    Initialize( path, initialViewKey );

    var actionNode = new ActionNode(
      action: null,
      view: initialViewKey,
      loading: useLoading,
      popup: false,
      reload: false,
      reposition: true,
      overlay: false,
	  unstackAllPopup: false,
        unstackPreviousPopup: false
    );

    if ( m_Views.ContainsKey( initialViewKey ) )
    {
      m_CurrentOnViewDisplayedDelegate = null;
      StartCoroutine( DisplayView( actionNode, null, null, LoadSceneMode.Additive ) );
    }
  }

  /// <summary>
  /// Launchs from scene.
  /// </summary>
  /// <param name="scene">Scene.</param>
  /// <param name="useLoading">If set to <c>true</c> use loading.</param>
  public void LaunchFromScene( Scene scene, bool useLoading = true )
  {
    // Build index 0 is taken as the bootstrap scene and launched normally. Any other scene is
    // unloaded and relaunched through the flow, using a temporary empty scene so that one scene is
    // always loaded during the unload.
    if ( scene.buildIndex == 0 )
    {
      Launch();
    }
    else
    {
      string key = GetViewKeyForSceneName( m_Views.Values, scene.name );
      Scene temp = SceneManager.CreateScene( typeof( FlowManager ).Name );

      var unloadSceneOperation = SceneManager.UnloadSceneAsync( scene );

      // Launch is passed a null path, so the XML is not read again and the already loaded views
      // are used.
      unloadSceneOperation.completed += ( x => Launch( null, key, useLoading ) );
      unloadSceneOperation.completed += ( x => SceneManager.UnloadSceneAsync( temp ) );
      unloadSceneOperation.completed += ( x => Resources.UnloadUnusedAssets() );
    }
  }

  /// <summary>
  /// Launches the with action.
  /// </summary>
  /// <param name="path">Path.</param>
  /// <param name="initialViewKey">Initial view key.</param>
  /// <param name="useLoading">If set to <c>true</c> use loading.</param>
  /// <param name="clearViews">If set to <c>true</c> clear views.</param>
  /// <param name="onViewDisplayed">On view displayed.</param>
  /// <param name="actionOnLoaded">the action to run after this view is loaded</param>
  /// <param name="actionParameters">parameters for the call to actionOnLoaded</param>
  public void LaunchWithAction( string path, string initialViewKey, bool useLoading = true, bool clearViews = false,
                      OnViewDisplayed onViewDisplayed = null, string actionOnLoaded = "", Dictionary<string,object> actionParameters = null )
  {
    var flowManager = FlowManager.Load( path );
    m_Views = flowManager.views;
    m_FlowActions = flowManager.flowActions;
    
    m_IsTriggeringAction = false;
    m_IsLoading = false;
    m_OnFinishLauching = onViewDisplayed;
    m_ActionOnLaunch = actionOnLoaded;
    m_ActionParamOnLaunch = actionParameters;

    if ( clearViews )
    {
      // Every view is popped and unloaded immediately before the stack is cleared.
      while ( m_ViewStack.Peek() != null )
      {
        PopView();
      }
      m_ViewStack.Clear();
      m_OverlayStack.Clear();

      // Disable the overlay
      if ( m_OverlayInstance != null )
        m_OverlayInstance.SetActiveRecursivelyPre4( false );
    }

    var actionNode = new ActionNode(
      action: null,
      view: initialViewKey,
      loading: useLoading,
      popup: false,
      reload: false,
      reposition: true,
      overlay: false,
	  unstackAllPopup: false,
        unstackPreviousPopup: false
    );

    if ( m_Views.ContainsKey( initialViewKey ) )
    {
      // m_CurrentLoadSceneMode holds whatever mode the last triggered action used, Additive by
      // default.
      m_CurrentOnViewDisplayedDelegate = this.OnFinishLaunching;
      StartCoroutine( DisplayView( actionNode, null, this.OnFinishLaunching, this.m_CurrentLoadSceneMode ) );
    }
  }

  public bool IsViewOnTheStack( string view )
  {
    return m_ViewStack.IndexOf( view ) > -1;
  }
  /// <summary>
  /// Fired when the launch is done.
  /// </summary>
  public void OnFinishLaunching()
  {
    if ( m_OnFinishLauching != null )
    {
      m_OnFinishLauching();
      m_OnFinishLauching = null;
    }

    // The launch action runs after the launch callback, and both are cleared so they fire only
    // once.
    if ( !string.IsNullOrEmpty( m_ActionOnLaunch ) )
    {
      TriggerAction( m_ActionOnLaunch, m_ActionParamOnLaunch );
    }

    m_ActionOnLaunch = string.Empty;
    m_ActionParamOnLaunch = null;
  }
  #endregion
  
  #region Triggering an action

  /// <summary>
  /// Triggers the action.
  /// </summary>
  /// <param name="actionKey">Action key.</param>
  /// <param name="parameters">Parameters.</param>
  /// <param name="onViewDisplayed">On view displayed.</param>
  /// <param name="loadingMode">Loading mode.</param>
  public bool TriggerAction( string actionKey, Dictionary<string, object> parameters = null,
                          OnViewDisplayed onViewDisplayed = null,
                          LoadSceneMode loadingMode = LoadSceneMode.Additive )
  {
    bool hasActionBeenTriggered = false;
    string errorMessage = "Can't trigger the action " + actionKey;

    // While busy the request is refused and only logged, not queued; callers receive false.
    if ( !IsBusy )
    {
      // Set while triggering so re-entrant calls from OnTriggerAction or CloseView are refused.
      m_IsTriggeringAction = true;

      if ( CurrentViewNode != null )
      {
        // View-local actions take precedence over global actions with the same key.
        var _action = CurrentViewNode.GetAction( actionKey );

        if ( _action == null && m_FlowActions.ContainsKey( actionKey ) )
        {
          _action = m_FlowActions[ actionKey ];
        }

        if ( _action != null )
        {
          LastUsedActionKey = _action.Key;
						
          if ( string.IsNullOrEmpty( _action.View ) || m_Views.ContainsKey( _action.View ) )
          {
            Dictionary<string, object> actionParameters = null;
            if ( parameters != null )
            {
              // The caller's dictionary is copied, so the action's parameters never mutate it;
              // caller values win over duplicate action parameters.
              actionParameters = new Dictionary<string, object>( parameters );
            }
            else
            {
              actionParameters = new Dictionary<string, object>();
            }

            foreach ( KeyValuePair<string, object> actionParameter in _action.Parameters )
            {
              AddParameter( actionParameters, actionParameter.Key, actionParameter.Value );
            }
            
            // The current view can veto the action by returning false.
            if ( CurrentView == null || ( CurrentView != null && CurrentView.OnTriggerAction( actionKey, actionParameters ) ) )
            {
              if ( m_IsIgnoringTouches )
              {
                // Touches are disabled until OnLoadingSequenceCompleted turns them back on; an
                // action that never completes leaves touches off.
                TouchManager.Instance.IsHandlingTouches = false;
              }
              
              m_CurrentActionNode = _action;
              m_CurrentLoadSceneMode = loadingMode;
              m_CurrentOnViewDisplayedDelegate = onViewDisplayed;
              
              bool _displayView = true;

              // Views are only considered for closing when the target is already stacked, the
              // stack holds at most one view, the action is a popup, has no view, or unstacks
              // popups; otherwise the new view is displayed directly over the current one.
              if ( ( m_ViewStack.IndexOf( _action.View ) >= 0 || m_ViewStack.Count <= 1 ||
                     _action.Popup ||  _action.View == null || _action.UnstackAllPopup || _action.UnstackPreviousPopup ) )
              {
                List<View> viewsToClose = new List<View>();

                foreach ( View view in m_ViewStack )
                {
                  if ( _action.View == null || view.Key != _action.View || _action.Reload )
                  {
                    if ( IsViewWillUnload( view, _action ) )
                    {
                      viewsToClose.Add( view );
                    }
                  }
                }

                if ( viewsToClose.Count > 0 )
                {
                  // Each closing view calls OnViewClosedOrFocusLost once; the counter keeps IsBusy
                  // true and the last call starts DisplayView, so it must match the number of
                  // CloseView calls.
                  m_NbClosingViews = viewsToClose.Count;
				  
				  foreach ( View view in viewsToClose )
                  {
                    view.CloseView( actionParameters );
                  }

                  // DisplayView is deferred to OnViewClosedOrFocusLost; starting it here too would
                  // run it before the closing animations finish.
                  _displayView = false;

                }
                else if ( !string.IsNullOrEmpty( _action.View ) && m_ViewStack.Peek().Key != _action.View )
                {
                  // Covering the top view with a different view only takes focus from it, and
                  // LoseFocus is expected to report back through OnViewClosedOrFocusLost exactly
                  // once.
                  m_NbClosingViews = 1;
                  m_ViewStack.Peek().LoseFocus( actionParameters );
                  _displayView = false;
                }
              }

              if ( _displayView )
              {
                StartCoroutine( DisplayView( _action, actionParameters, onViewDisplayed, m_CurrentLoadSceneMode ) );
              }
              hasActionBeenTriggered = true;
            }
            else
            {
              errorMessage += " as the current view " + _action.View + " canceled it in the virtual function OnTriggerAction";
            }
          }
          else
          {
            errorMessage += " as the view " + _action.View + " isn't defined";
          }
        }
        else
        {
          errorMessage += " as it isn't defined in the view " + CurrentViewNode.Key;
        }
      }
      else
      {
        errorMessage += " as the current view is null";
      }

      // Cleared here, but DisplayView sets it to false again when it ends; the pending counters
      // keep IsBusy true in between.
      m_IsTriggeringAction = false;
    }

    if ( !hasActionBeenTriggered )
    {
      Debug.Log( errorMessage );
    }

    return hasActionBeenTriggered;
  }

  /// <summary>
  /// Fired by the current view when its closing sequence is done.
  /// </summary>
  /// <param name="parameters">Parameters.</param>
  public void OnViewClosedOrFocusLost( Dictionary<string, object> parameters )
  {
    // When the counter reaches zero the pending action stored by TriggerAction is displayed; a
    // view that reports twice can drive the counter negative, which the <= test tolerates.
    if ( --m_NbClosingViews <= 0 )
    {
      StartCoroutine( DisplayView( m_CurrentActionNode, parameters, m_CurrentOnViewDisplayedDelegate, m_CurrentLoadSceneMode ) );
    }
  }

  /// <summary>
  /// Fired by the new active view when its opening sequence / gain focus sequence is done.
  /// </summary>
  public void OnViewOpenedOrFocusGained()
  {
    // Pairs with the m_NbOpeningViews++ done before OpenView or GainFocus; touches are re-enabled
    // only once every opening view has reported.
    if ( --m_NbOpeningViews <= 0 )
    {
      OnLoadingSequenceCompleted( m_CurrentOnViewDisplayedDelegate );
    }
  }
  
  
  /// <summary>
  /// Exit from the app and go to the home screen.
  /// </summary>
  [System.Diagnostics.Conditional( "UNITY_ANDROID" )]
  public void ExitToHomeScreen()
  {
    var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
    activity.Call<bool>("moveTaskToBack", true);
  }

  /// <summary>
  /// Fired by the ScreenOrientationInfo when the orientation changes
  /// </summary>
  public void OnOrientationChange( string message )
  {
    if ( m_OnOrientationChanged != null )
    {
      ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
      if ( message.Equals( "PORTRAIT" ) )
        orientation = ScreenOrientation.Portrait;

      m_OnOrientationChanged( orientation );
    }
  }
  
  #endregion

  #region Private/Protected Methods

  protected IEnumerator DisplayView( ActionNode actionNode, Dictionary<string, object> parameters, OnViewDisplayed onViewDisplayed,
                                    LoadSceneMode loadingMode = LoadSceneMode.Additive )
  {
    // A second DisplayView started while one is running does nothing at all, so the action it
    // carried is dropped rather than queued.
    if ( !m_IsLoading )
    {
      bool isViewWillBeLoaded = false;
      bool isViewWillGainFocus = false;

      m_IsLoading = true;
      // With a loading screen the replaced views are hidden behind it, so they are unloaded at
      // once; otherwise they wait in m_ViewToPopStack until the new scene is ready, avoiding a
      // blank frame.
      bool isDestroyNow = actionNode.Loading; // if you use loading, than the views will be removed now.

      var actionNodeView = actionNode.View;
      ViewNode viewNode = null;

      if ( !string.IsNullOrEmpty( actionNodeView ) )
      {
        // Throws KeyNotFoundException if the key is absent; callers check m_Views.ContainsKey
        // first.
        viewNode = m_Views[ actionNodeView ];
      }


      if ( CurrentViewNode != null )
      {
        LastActiveViewKey = CurrentViewNode.Key;
      }

      if ( actionNode.Loading )
      {
        ShowLoading( OnLoadingScreenShown, parameters );
        while ( m_LoadingScreen != null && m_LoadingScreen.IsBusy )
        {
          yield return null;
        }
      }

      // Compared with the count after popping: if any view was removed and no new scene is pushed,
      // the exposed view gains focus instead of being opened.
      int nbViewsBeforePopping = m_ViewStack.Count;
      
      if ( viewNode == null )
      {
        // An action without a view acts as "back": only the top view is popped, and its unloading
        // is deferred until DestroyViewToPop.
        PopView( false );
        RefreshOverlay( actionNode, viewNode );
      }
      else
      {
        if ( CurrentView != null )
        {
          //clear all popups above the view
          int newViewIndex = -1;
          
          // Finds the lowest index holding the target key; everything above it is popped so the
          // target becomes the top view again.
          for ( int index = 0; index < m_ViewStack.Count && newViewIndex < 0 ; index++ )
          {
            if ( m_ViewStack[ index ].Key == actionNodeView )
            {
                newViewIndex = index;
            }
          }
          
          // The loop runs only when the target was found; newViewIndex stays -1 otherwise and
          // nothing is popped.
          for ( int i = ( m_ViewStack.Count - 1 ); i > newViewIndex && newViewIndex >= 0; i-- )
          {
              PopView( isDestroyNow );
          }
          
          if ( CurrentView != null && CurrentView.Key == actionNodeView && actionNode.Reload )
          {
            PopView( isDestroyNow );
          }
		  else if ( CurrentView != null && CurrentView.Key != actionNodeView )
          {
            if ( actionNode.Popup )
            {
              bool _clearedPopups = false;
              if ( actionNode.UnstackAllPopup )
              {
                // Keeps the bottom view (index 0) and pops every popup above it.
                while ( m_ViewStack.Count > 1 && m_ViewStack.Peek() != null )
                {
                  _clearedPopups = true;
                  PopView( isDestroyNow );
                }
              }
              else if ( actionNode.UnstackPreviousPopup && m_ViewStack.Count > 1 && m_ViewStack.Peek() != null )
              {
                _clearedPopups = true;
                PopView( isDestroyNow );
              }
              
              if ( _clearedPopups )
              {
                RefreshOverlay( actionNode, viewNode );
              }
            }
            else
            {
              // A non-popup view replaces the whole stack, so every view is popped.
              while ( m_ViewStack.Peek() != null )
              {
                PopView( isDestroyNow );
              }
            }
          }

          // Destroy the views that are no longer being displayed.
          if ( isDestroyNow )
          {
            RefreshOverlay( actionNode, viewNode );
          // Collect, then unload unused assets, then wait for finalizers, so that assets of the
          // scenes just unloaded are released while the loading screen still covers the screen.
          System.GC.Collect();

          var unloadAsync = Resources.UnloadUnusedAssets();
          yield return unloadAsync;
            System.GC.WaitForPendingFinalizers();
          }
        }
      }

      if ( nbViewsBeforePopping > m_ViewStack.Count )
      {
        isViewWillGainFocus = true;
      }
      
      if ( viewNode != null )
      {
        
        // The scene is loaded when the target is not already the top view, or when Reload asks for
        // a fresh copy even though the same view was just popped.
        if ( !( m_ViewStack.Peek() != null && actionNodeView == m_ViewStack.Peek().Key ) || actionNode.Reload ) // Load the new scene if it isn't the top one or if it's the Reload
        {
          // Only the very first view with no loading screen is loaded synchronously; every later
          // load is async so the current frame keeps rendering.
          if ( m_ViewStack.Count == 0 && !actionNode.Loading )
          {
            SceneManager.LoadScene( viewNode.Name, loadingMode );
            yield return null;
          }
          else
          {
            // Load the new scene additively and wait until it is loaded
            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync( viewNode.Name, loadingMode );
            while ( !asyncOperation.isDone )
            {
              yield return null;
            }
          }
          
          isViewWillBeLoaded = true;

          View newlyLoadView = null;
          // The new View is found as the one whose GameObject name equals the scene name and that
          // is not yet stacked; if the names differ the view is never pushed and the message below
          // is logged.
          View[] viewsInScene = (View[])FindObjectsOfType( typeof( View ) );
          foreach ( View loadedView in viewsInScene )
          {
            if ( !m_ViewStack.Contains( loadedView ) 
              && loadedView.name == viewNode.Name )
            {
              newlyLoadView = loadedView;
            }
          }

          if ( newlyLoadView != null )
          {
            newlyLoadView.Key = viewNode.Key;
            
            while ( newlyLoadView.IsLoading )
            {
              yield return null;
            }
          
            if ( actionNode.Reposition )
            {
              // Popups are stacked towards the camera: with the default depths, a popup pushed
              // over 2 views sits at z = -3 + 2 * -1 = -5; non-popups sit at z = 0.
              newlyLoadView.transform.localPosition = new Vector3(
                  0,
                  0,
                  actionNode.Popup ? m_PopupDepth + (m_ViewStack.Count * m_PopupDepthOffset) : 0
              );
            }
          
            m_ViewStack.Push( newlyLoadView );
            // m_OverlayStack is kept the same length as m_ViewStack; every Push here and every Pop
            // in PopView must stay paired, or RefreshWidget reads overlay flags for the wrong
            // views.
            m_OverlayStack.Push( actionNode.Popup && actionNode.Overlay ); // Only popups can have overlays
          }
          else
          {
            Debug.Log( "Couldn't find the GameObject " + viewNode.Name + ", make sure the view name matches the GameObject name in the Unity scene" );
          }
        }
      }

      // Destroy the views that were being closed
      DestroyViewToPop();
      
      if ( !isDestroyNow )
      {
        RefreshOverlay( actionNode, viewNode );
		Resources.UnloadUnusedAssets();
      }
      
      m_IsLoading = false;
      m_IsTriggeringAction = false;
      
      if ( m_ViewStack.Peek() != null )
      {
        // Callbacks are raised only when the top view is the requested one; if the scene's View
        // was not found the loading screen is still hidden below.
        if ( string.IsNullOrEmpty( actionNodeView ) || actionNodeView == m_ViewStack.Peek().Key )
        {
          Dictionary<string, object> newParameters = new Dictionary<string, object>();

          // "FROM" is added first, so a caller or view parameter with the same key is logged and
          // ignored by AddParameter.
          newParameters.Add( "FROM", LastActiveViewKey );

          if ( parameters != null )
          {
            foreach ( KeyValuePair<string, object> parameter in parameters )
            {
              AddParameter( newParameters, parameter.Key, parameter.Value );
            }
          }

          foreach(KeyValuePair<string, object> parameter in CurrentViewNode.Parameters)
          {
            AddParameter( newParameters, parameter.Key, parameter.Value );
          }
					
          if ( isViewWillBeLoaded )
          {
            // OnViewLoaded runs while the loading screen still covers the view, and OpenView only
            // after it is hidden.
            m_ViewStack.Peek().OnViewLoaded( newParameters );              

            if ( actionNode.Loading )
            {
              yield return StartCoroutine( HideLoadingScreen() );
            }
            
            m_NbOpeningViews++;
            m_ViewStack.Peek().OpenView( newParameters );
          }
          else if ( isViewWillGainFocus )
          {
            if ( actionNode.Loading )
            {
              yield return StartCoroutine( HideLoadingScreen() );
            }
            
            m_NbOpeningViews++;
            m_ViewStack.Peek().GainFocus( newParameters );
          }
          else
          {
            if ( actionNode.Loading )
            {
              yield return StartCoroutine( HideLoadingScreen() );
            }

            // The target is already on top, so no open or focus sequence runs and the completion
            // callback fires right away instead of waiting for OnViewOpenedOrFocusGained.
            m_ViewStack.Peek().HandleAction( actionNode.Key, newParameters );

            OnLoadingSequenceCompleted( onViewDisplayed );
          }
          
          NotifyObservers( newParameters );
        }
        else if ( actionNode.Loading )
        {
          yield return StartCoroutine( HideLoadingScreen() );
        }
      }
      else if ( actionNode.Loading )
      {
        yield return StartCoroutine( HideLoadingScreen() );
      }
    }
  }

  /// <summary>
  /// Hides the loading screen coroutine.
  /// </summary>
  /// <returns>The loading screen.</returns>
  protected IEnumerator HideLoadingScreen()
  {
    // Read before hiding, because hiding may change or destroy the loading screen.
    bool _destroyOnLoad = m_LoadingScreen != null && m_LoadingScreen.DestroyOnHidden;
    HideLoading( OnLoadingScreenHidden );

    while ( m_LoadingScreen != null && m_LoadingScreen.IsBusy )
    {
      yield return null;
    }
    
    if ( _destroyOnLoad )
    {
      // The reference is dropped so ShowLoading instantiates a new copy from the prefab next time.
      m_LoadingScreen = null;
      yield return Resources.UnloadUnusedAssets();
    }
  }

  /// <summary>
  /// Pops and destroys the top view.
  /// </summary>
  protected void PopView( bool destroyNow = true )
  {
    // On an empty stack Pop returns null and _view.gameObject throws when destroyNow is set.
    View _view = m_ViewStack.Pop();
    m_OverlayStack.Pop();

    if ( destroyNow )
    {
      _view.gameObject.SetActiveRecursivelyPre4( false );
      SceneManager.UnloadSceneAsync( _view.name );
    }
    else
    {
      // Deferred views are unloaded later by DestroyViewToPop.
      m_ViewToPopStack.Add( _view );
    }
  }

  /// <summary>
  /// Destroys the views that are on the pop stack.
  /// </summary>
  protected void DestroyViewToPop()
  {
    for ( int i = m_ViewToPopStack.Count - 1; i >= 0; i-- )
    {
      View _view = m_ViewToPopStack.Pop();
      _view.gameObject.SetActiveRecursivelyPre4( false );
      SceneManager.UnloadSceneAsync( _view.name );
    }
  }

  /// <summary>
  /// Shows the loading.
  /// </summary>
  /// <param name="show">Callback.</param>
  protected void ShowLoading( Action show = null, Dictionary<string, object> flowParameters = null )
  {
    if ( m_LoadingScreen == null && m_LoadingPrefab != null )
    {
      m_LoadingScreen = (LoadingScreen)Instantiate( m_LoadingPrefab );
      m_LoadingScreen.transform.parent = this.transform;
      // The loading screen is parented to this persistent object so it survives scene loads.
      m_LoadingScreen.transform.localPosition = new Vector3( 0, 0, m_LoadingDepth );
    }

    if ( m_LoadingScreen != null )
    {
      // Depth is set again on every show because m_LoadingDepth may change when the XML is loaded.
      m_LoadingScreen.transform.localPosition = new Vector3( 0, 0, m_LoadingDepth );
      m_LoadingScreen.Show( show, flowParameters );
    }
  }

  /// <summary>
  /// Hides the loading.
  /// </summary>
  /// <param name="hide">Callback.</param>
  protected void HideLoading( Action hide = null )
  {
    if ( m_LoadingScreen != null )
    {
      m_LoadingScreen.Hide( hide );
    }
  }

  /// <summary>
  /// Refreshes the overlay.
  /// </summary>
  /// <param name="actionNode">action node.</param>
  /// <param name="viewNode">view being loaded.</param>
  protected void RefreshOverlay( ActionNode actionNode, ViewNode viewNode )
  {
    float overlayDepth = m_OverlayDepth;

    if ( CurrentView != null )
    {
      // The overlay sits just behind the current top view: a view's OverlayOffset wins over the
      // global one. Example: top view at z = -5 with offset 1 gives -4, and Min keeps it no
      // further back than m_OverlayDepth (-2.9 by default).
      if ( viewNode != null && ( m_OverlayOffset != null || viewNode.OverlayOffset != null ) )
        overlayDepth = Mathf.Min( CurrentView.transform.localPosition.z + ( viewNode.OverlayOffset != null ? (float)viewNode.OverlayOffset : (float)m_OverlayOffset ), m_OverlayDepth );
      else if ( m_OverlayOffset != null )
        overlayDepth = Mathf.Min( CurrentView.transform.localPosition.z + (float)m_OverlayOffset, m_OverlayDepth );
    }

    m_OverlayInstance = RefreshWidget( actionNode, m_OverlayInstance, m_OverlayPrefab, overlayDepth, m_OverlayStack );
  }

  /// <summary>
  /// Refreshes the widget.
  /// </summary>
  /// <param name="actionNode">Action node.</param>
  /// <param name="instance">Instance.</param>
  /// <param name="prefab">Prefab.</param>
  /// <param name="depth">Depth.</param>
  /// <param name="stack">Stack.</param>
  protected GameObject RefreshWidget( ActionNode actionNode, GameObject instance, GameObject prefab, float depth, Stack stack )
  {
    bool needWidget = false;
    
    // The overlay stays visible while any stacked popup asked for one, not only the top one.
    foreach ( bool isWidgetNeeded in stack )
    {
      if ( isWidgetNeeded )
      {
        needWidget = true;
        break;
      }
    }
    
    // The current action also counts, since a popup being opened may not be pushed yet when this
    // runs.
    if ( needWidget || ( actionNode.Overlay && actionNode.Popup ) )
    {
      if ( instance == null && prefab != null )
      {
        instance = (GameObject)Instantiate( prefab );
        instance.transform.parent = this.transform;
      }

      if ( instance != null )
      {
        instance.transform.localPosition = new Vector3( 0, 0, depth );
        instance.SetActiveRecursivelyPre4( true );
      }
    }
    else if ( instance != null )
    {
      instance.SetActiveRecursivelyPre4( false );
    }

    return instance;
  }


  /// <summary>
  /// Gets the value from the parameter.
  /// </summary>
  /// <returns>The parameter value.</returns>
  /// <param name="parameter">Parameter (xml node).</param>
  protected static object GetParameterValue( SecurityElement parameter )
  {
    object newValue = null;
    string _type = parameter.Attribute( "type" );
    if ( _type == "string" )
    {
      newValue = parameter.Text;
    }
    else if ( _type == "bool" )
    {
      newValue = Boolean.Parse( parameter.Text );
    }
    else if ( _type == "float" )
    {
      newValue = float.Parse( parameter.Text, CultureInfo.InvariantCulture );
    }
    else if ( _type == "int" )
    {
      newValue = Int32.Parse( parameter.Text );
    }

    return newValue;
  }
  
  /// <summary>
  /// Adds the parameter.
  /// </summary>
  /// <param name="parameters">Parameters.</param>
  /// <param name="key">Key.</param>
  /// <param name="newValue">New value.</param>
  protected void AddParameter( Dictionary<string, object> parameters, string key, object newValue )
  {
    // The first value for a key wins; later duplicates are logged and dropped.
    if ( !parameters.ContainsKey( key ) )
    {
      parameters.Add( key, newValue );
    }
    else
    {
      Debug.Log( "Tried to add the parameter " + key + " twice with the values \"" + parameters[key] + "\" and \"" + newValue + "\"" );
    }
  }

  #endregion

  
  #region Private methods

  /// <summary>
  /// Raises the loading sequence completed event.
  /// </summary>
  private void OnLoadingSequenceCompleted( OnViewDisplayed viewDisplayedDelegate = null )
  {
    // Delegates
    if ( viewDisplayedDelegate != null )
    {
      viewDisplayedDelegate();
    }
    
    if ( m_IsIgnoringTouches )
    {
      TouchManager.Instance.IsHandlingTouches = true;
    }
  }

  /// <summary>
  /// Checks if the view has to unload.
  /// </summary>
  /// <returns>true if the view is about to unload, otherwise false.</returns>
  /// <param name="view">View.</param>
  /// <param name="action">Action.</param>
  private bool IsViewWillUnload( View view, ActionNode action )
  {
    int _indexActionViewOnTheStack = m_ViewStack.IndexOf( action.View );
    // A view unloads when any clause holds: the action is not a popup (except that a view-less
    // action spares non-top views), the view is the top one and the action either has no view or
    // asks to unstack the previous popup, UnstackAllPopup is set and the view is above the bottom,
    // Reload targets this view, or the target view sits lower on the stack than this view.
    return !( action.Popup || ( String.IsNullOrEmpty( action.View ) && m_ViewStack.Peek() != view ) ) ||
           !( m_ViewStack.Peek() != view || ( !String.IsNullOrEmpty( action.View ) && !action.UnstackPreviousPopup ) ) ||
           ( action.UnstackAllPopup && m_ViewStack.IndexOf( view ) > 0 ) ||
           ( action.Reload && view.Key == action.View ) ||
	  		 ( _indexActionViewOnTheStack >= 0 && _indexActionViewOnTheStack < m_ViewStack.IndexOf( view ) );
  }

  /// <summary>
  /// Fired by the application. Annonces if the user presses the back button.
  /// </summary>
  [System.Diagnostics.Conditional( "UNITY_ANDROID" )]
  private void OnAndroidBackButton()
  {
    if ( CurrentViewNode != null && TouchManager.Instance.IsHandlingTouches )
    {
      if ( CurrentViewNode.ExitsOnBack )
      {
        ExitToHomeScreen();
      }
      else if ( !String.IsNullOrEmpty( CurrentViewNode.DefaultAction ) )
      {
        TriggerAction( CurrentViewNode.DefaultAction );
      }
      else
      {
        OnBackButtonPressed();
      }
    }
  }
  
  [System.Diagnostics.Conditional( "UNITY_TVOS" )]
  private void OnAppleTVBackButton()
  {
    if ( CurrentViewNode != null )
    {
      if (!String.IsNullOrEmpty(CurrentViewNode.DefaultAction))
      {
        TriggerAction( CurrentViewNode.DefaultAction );
      }
    }
  }
#endregion
#region STATIC FUNCTIONS
  /// <summary>
  /// Gets the name of the view for scene name.
  /// </summary>
  /// <param name="nodes">Nodes.</param>
  /// <param name="name">Name.</param>
  private static string GetViewKeyForSceneName(IEnumerable<ViewNode> nodes, string name )
  {
    string nodeViewKey = null;
    if ( nodes != null )
    {
      foreach ( ViewNode node in nodes )
      {
        if ( node != null && node.Name == name )
        {
          nodeViewKey = node.Key;
          break;
        }
      }
    }
    
    return nodeViewKey;
  } 
#endregion
  #region SCREENSHOT
  
  /// <summary>
  /// Gets the saved screen shots.
  /// </summary>
  /// <value>The saved screen shots.</value>
  public Dictionary<string, Texture2D> SavedScreenshots
  {
    get { return m_SavedScreenShots; }
  }
  private Dictionary<string, Texture2D> m_SavedScreenShots = new Dictionary<string, Texture2D>();
  #endregion
  #region SAVE/LOAD
  /// <summary>
  /// Gets or sets the saved parameters.
  /// </summary>
  /// <value>The saved parameters.</value>
  public Dictionary<string, object> SavedParameters
  {
    get { return m_SavedParameters; }
    set { m_SavedParameters = value; }
  }
  private Dictionary<string, object> m_SavedParameters = new Dictionary<string, object>();
  
  /// <summary>
  /// Gets or sets the saved back action.
  /// </summary>
  /// <value>The saved back action.</value>
  public string SavedBackAction
  {
    get { return m_SavedBackAction; }
    set { m_SavedBackAction = value; }
  }
  private string m_SavedBackAction = string.Empty;
  
  /// <summary>
  /// Gets or sets the saddlebag store from view.
  /// </summary>
  /// <value>The saddlebag store from view.</value>
  public string SaddlebagFromView
  {
    // Coming from SETTINGS always overrides the stored value; otherwise the last active view is
    // captured only while the stored value is empty.
    get { if (string.Compare(Instance.LastActiveViewKey, "SETTINGS") == 0)
               m_SaddlebagStoreFromView = "SETTINGS";
      
            if (m_SaddlebagStoreFromView == string.Empty)
                m_SaddlebagStoreFromView = Instance.LastActiveViewKey;

            return m_SaddlebagStoreFromView; }
    set { m_SaddlebagStoreFromView = value; }
  }
  private string m_SaddlebagStoreFromView = string.Empty;
  
  /// <summary>
  /// Gets or sets whether returning from the character dialog.
  /// </summary>
  /// <value><c>true</c> if returning from character dialog; otherwise, <c>false</c>.</value>
  public bool ReturningFromCharacterDialog { get; set; }
  #endregion

  #region SHOW POPUP INTERNAL

  /// <summary>
  /// Shows a MessageBox
  /// </summary>
  /// <param name="message">Message</param>
  /// <param name="confirmText">Confirm button text</param>
  /// <param name="cancelText">Cancel button text</param>
  /// <param name="title">(Optional) Title at the top of the MessageBox</param>
  public void ShowMessageBox(string message, string confirmText = null, string cancelText = null, string title = null, Action confirmAction = null, Action closeAction = null)
  {
    DialogBuilder builder = new DialogBuilder();
    builder.MessageText = message;
    builder.TitleText = title;
    builder.ConfirmButtonText = confirmText;
    builder.CancelButtonText = cancelText;
    
    if (closeAction != null)
      builder.Closed += closeAction;

    if (!string.IsNullOrEmpty(cancelText))
    {
      builder.Cancelled += () =>
      {
        // Cancel and confirm both trigger the CLOSE action, so the dialog is expected to sit on
        // the view stack with CLOSE defined for it.
        Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
      };
    }

    if (confirmAction != null)
    {
      builder.Confirmed += confirmAction;
      builder.Confirmed += () =>
      { 
          Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
      };
    }
    
    builder.ShowDialog();
  }

  /// <summary>
  /// Shows a popup if the device is currently not connected to the internet
  /// </summary>
  public void ShowNoWifiPopup()
  {
    var localizeManager = LocalizationManager.Instance;
    string message = localizeManager.GetLocalizedString(NO_INTERNET_POPUP_MSG_KEY);
    string title = localizeManager.GetLocalizedString(NO_INTERNET_POPUP_TITLE_KEY);

    ShowMessageBox(message,
                   null,
                   null, 
                   title,
                   null);
  }

  /// <summary>
  /// Automatically shows a YesNo MessageBox, Text will automatically be centered to accommodate two buttons
  /// </summary>
  /// <param name="message">Message</param>
  /// <param name="title">(Optional) Title at the top of the MessageBox</param>
  /// <param name="confirmAction">(Optional) Callback action on confirm</param>  
  public void ShowYesNoMessageBox(string message, string title = null, Action confirmAction = null, Action closeAction = null)
  {
    LocalizationManager localizeManager = LocalizationManager.Instance;

    string yesText = localizeManager.GetLocalizedString(CONFIRM_BUTTON_MSG_KEY);
    string noText = localizeManager.GetLocalizedString(No_Button_Key);

    ShowMessageBox(message, yesText, noText, title, confirmAction, closeAction);
  }

  /// <summary>
  /// This explicitly tries to trigger the age gate view and checks if user can reach network beforehand.
  /// </summary>
  /// <param name="ageGateKey">Age gate key.</param>
  /// <param name="parameters">Parameters.</param>
  /// <param name="onViewDisplayed">On view displayed.</param>
  public void TryTriggerAgeGate(string ageGateKey, Dictionary<string, object> parameters = null, OnViewDisplayed onViewDisplayed = null )
  {
    if (RenmeRio.Instance.IsInternetReachable)
    {
      Instance.TriggerAction( ageGateKey, parameters, onViewDisplayed, LoadSceneMode.Additive );
    }
    else
    {
      ShowNoWifiPopup();
    }
  }

  /// <summary>
  /// Shows a Native Popup
  /// </summary>
  /// <param name="titleKey">Titlekey.</param>
  /// <param name="messageKey">Messagekey.</param>
  public void ShowNativePopup( string titleKey, string messageKey )
  {
    this.ShowNativePopup( titleKey, messageKey, CONFIRM_BUTTON_MSG_KEY );
  }

  /// <summary>
  /// Shows a native popup.
  /// </summary>
  /// <param name="titleKey">Title key.</param>
  /// <param name="messageKey">Message key.</param>
  /// <param name="buttonKey">Button key.</param>
  public void ShowNativePopup( string titleKey, string messageKey, string buttonKey )
  {
    LocalizationManager localizeManager = LocalizationManager.Instance;

    string title = localizeManager.GetLocalizedString( titleKey );
    string message = localizeManager.GetLocalizedString( messageKey );
    string buttonLabel = localizeManager.GetLocalizedString( buttonKey );

    // A key missing from localization is shown as the raw key.
    Utils.ShowNativePopup(
      ( string.IsNullOrEmpty( title ) ? titleKey : title ),
      ( string.IsNullOrEmpty( message ) ? messageKey : message ),
      buttonLabel
    );
  }

  #endregion

  #region SAVE/RELEASE SCREENSHOTS

  /// <summary>
  /// Saves the screenshot of a RenderTexture, should have this off-screen to prevent issues on iPad Air 2
  /// </summary>
  /// <param name="key">Key to reference the screenshot, i.e． "App7_VisualReward"</param>
  /// <param name="screenShot">A off-screen RenderTexture</param>
  public void SaveScreenshot(string key, RenderTexture screenShot, Action screenshotReleaseAction = null)
  {
    if ( screenShot == null )
    {
      return;
    }
    // Any screenshot already saved under the key is destroyed first, so Add below cannot hit a
    // duplicate key.
    ReleaseScreenShot( key );

    Texture2D myScreenShot = new Texture2D( screenShot.width, screenShot.height, TextureFormat.RGB24, false );
    RenderTexture.active = screenShot;
    myScreenShot.ReadPixels( new Rect( 0.0f, 0.0f, screenShot.width, screenShot.height ), 0, 0 );
    myScreenShot.Apply();
    RenderTexture.active = null;

    // A release callback lets the caller free the RenderTexture later instead of releasing it
    // right away.
    if ( screenshotReleaseAction == null ) // Android doesn't like destroying the render texture too quickly.
    {
      screenShot.Release();
    }
    else
    {
      screenshotReleaseAction();
    }

    m_SavedScreenShots.Add( key, myScreenShot );
  }

  /// <summary>
  /// Releases all screenshots.
  /// </summary>
  public void ReleaseAllScreenShots()
  {
    // Save an array of keys of the current saved screenshots
    List<string> savedScreenshotsKeys = new List<string>( m_SavedScreenShots.Keys );
    for ( int i = 0; i < savedScreenshotsKeys.Count; i++ )
    {
      // Pass the saved screenshot's key to release the screen shot
      Destroy( m_SavedScreenShots[ savedScreenshotsKeys[ i ] ] );
    }

    // Remove all saved screenshots
    m_SavedScreenShots.Clear();
  }
  
  /// <summary>
  /// Releases a screen shot to save Memory in iOS / extra time in Android
  /// </summary>
  /// <param name="key"> i.e． "App7_VisualReward"</param>
  public void ReleaseScreenShot(string key)
  {
    if (m_SavedScreenShots.ContainsKey(key))
    {
      Destroy(m_SavedScreenShots[key]);
      m_SavedScreenShots.Remove(key);
    }
  }
  #endregion

  /// <summary>
  /// -1 sets every bit, so all layers are captured.
  /// </summary>
  private LayerMask m_EverythingMask = -1;

  public void TriggerUpsell(UpsellView.eUpsellType upsellType, Dictionary<string, object> parameters = null)
  {
    var popupName = GO_TO_UPSELL_POPUP;
    
    SaveScreenshot( "UPSELL_SCREENSHOT", SceneTransitionManager.Instance.TakeScreenshot( m_EverythingMask, true ) );
    
    if (TIMED_UPSELL_TYPES.Contains(upsellType))
      popupName = GO_TO_UPSELL_POPUP_TIMED;
    
    if (parameters == null)
      parameters = new Dictionary<string, object>();
    
    // Throws if the caller's dictionary already holds this key, and it also mutates the caller's
    // dictionary.
    parameters.Add("PARAMTER_UPSELL_TYPE", upsellType);
    
    Instance.TriggerAction(popupName, parameters);
  }

  /// <summary>
  /// Stack of views, the top of the stack being the last element.
  /// </summary>
  protected class ViewStack : List<View>
  {
    public void Push( View view )
    {
      Add( view );
    }

    public View Pop()
    {
      View _view = null;
      if ( Count > 0 )
      {
        _view = this[ Count - 1 ];
        RemoveAt( Count - 1 );
      }
      return _view;
    }

    public View Peek()
    {
      View _view = null;
      if ( Count > 0 )
      {
        _view = this[ Count - 1 ];
      }
      return _view;
    }

    /// <summary>
    /// Returns the lowest index with the key, or -1; a null key matches views whose Key is null.
    /// </summary>
    public int IndexOf( string viewKey )
    {
      for ( int i = 0; i < Count; i++ )
      {
        if ( this[ i ].Key == viewKey )
        {
          return i;
        }
      }
      return -1;
    }
  }
}
