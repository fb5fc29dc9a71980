using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Property setters run in the editor too, so changing them there moves the quads live.
/// </summary>
[ExecuteInEditMode]
public class FEPopUp : UtilsMonoSceneSingleton<FEPopUp>
{
  // Height of popup - not designed to be set other than in code.
  //  White quads at what are defined as boarders are moved as the popup height is changed
  // 
  [SerializeField]
  [HideInInspector]
  float height = 0.0f;
  // Offset from the bottom of a boarder that actually refers to its top.
  public float boarderOffset = 0.0f;
  // The boarders that move as the pop up height changes,  The bottom ones just ensure there are no gaps when in camera mask mode
  public TDQuad topBoarder; 
  public TDQuad bottomBoarder;
  public TDQuad topBoarder2;
  public TDQuad bottomBoarder2;
  // Transparent alphs that fade in/out as popup appears
  public TDQuad topAlpha;
  public TDQuad bottomAlpha;
  // Camera that renders bacground visisble though the quad masked holes
  public Camera popUpBackgroundCamera;
  // Camera that renders all unmasked pop up quads
  public Camera popUpUnMaskedCamera;

  public GoEaseType easeType = GoEaseType.QuadInOut;
  // For FEInfoBar size normalisation
  public float fullHeightInPixels = 1536.0f;
  // Alpha to fade to
  public float defaultAlpha = 0.25f;

  // Used to keep track of the current popups shown and still current or being animated off.
  //   
  List<PopUpDetails> popUpStack = new List<PopUpDetails>();

  bool animating = false;
  float alphaScale = 0.0f;
  public GoTween alphaTween;
  GoTween tween;
  bool showInProgress = false;

  public bool Animating {
    get { return animating; }
  }

  [ExposeProperty]
  public float DefaultAlpha {
    get { return defaultAlpha; }
    set {
      defaultAlpha = value;
      UpdateAlpha();
    }
  }

  [ExposeProperty]
  public float Height {
    get { return height; }
    set {
      // UpdateHeight runs only on a real change. Init sets the field directly and does not call
      // it.
      if ( height != value )
      {
        height = value;
        UpdateHeight();
      }
    }
  }

  [ExposeProperty]
  public float AlphaScale {
    get { return alphaScale; }
    set {
      if ( alphaScale != value )
      {
        alphaScale = value;
        UpdateAlpha();
      }
    }
  }

  public override void Init()
  {
    height = 0.0f;
    UpdateAlpha();
  }

  public void UpdateAlpha()
  {
    float alpha = alphaScale * defaultAlpha;
    topAlpha.Color = UtilsColor.ReplaceAlpha(topAlpha.Color, alpha);
    bottomAlpha.Color = UtilsColor.ReplaceAlpha(bottomAlpha.Color, alpha);
  }

  // What needs doing here is using the height of the popup calculate the overall fraction of the top half of the screen it 
  // will cover.  Then if this is a value that will actually put it out of the screen, start moving the camera to cut off the 
  // overflow/  Cutting based on the yPos defined in the FEBlackStart prefab used the the top and bottom pop up boarders.
  // 
  public void UpdateHeight()
  {
      // Below boarderOffset the background hole is not shown. Borders shrink instead of the camera
      // cutting.
      if ( height < boarderOffset ) {
          popUpBackgroundCamera.enabled = false;
      }
      else {
          popUpBackgroundCamera.enabled = true;
      }
      
    float constrainedScaling = 1.0f;
	  
    if ( height >= boarderOffset )
    {
      UpdateCamera(height);
    }
    else
    {
        // With boarderOffset 200 and height 100, the borders are drawn at half size.
        constrainedScaling = height / boarderOffset;
    }

    if (topBoarder2)
    {
      topBoarder2.enabled = height > 0.0f;
    }
    
    if (bottomBoarder)
    {        
      bottomBoarder2.enabled = height > 0.0f;
    }
    
    topBoarder.enabled = bottomBoarder.enabled = height > 0.0f;
    
    if (height <= 0.0f)// no point setting any other properties if we're not enabled, we can't then hide the filled quad for the case when Height is animated down to 0
    {
      return;
    }

    Vector2 displayWinSize = UtilsGameWindow.Size;

    // Window width scaled to a base height of fullHeightInPixels: a 1136x640 window with 1536
    // gives 2726.4.
    float realDisplaySizeToBase2 = displayWinSize.x * fullHeightInPixels / displayWinSize.y;

    topBoarder.transform.localPosition = new Vector3(0.0f, constrainedScaling * (-boarderOffset + topBoarder.DefaultSize.y) + 0.5f*height, 0.0f);

    topAlpha.transform.localPosition = new Vector3(0.0f, -topBoarder.DefaultSize.y*constrainedScaling*0.5f, 0.0f);
    bottomAlpha.transform.localPosition = new Vector3(0.0f, -topBoarder.DefaultSize.y*constrainedScaling*0.5f, 0.0f);

    float sideBackingWidth = realDisplaySizeToBase2 * 0.5f;

    topBoarder2.SizeX = bottomBoarder2.SizeX = topBoarder.SizeX = bottomBoarder.SizeX = sideBackingWidth;
    topBoarder2.SizeY = bottomBoarder2.SizeY = topBoarder.SizeY = bottomBoarder.SizeY = topBoarder.DefaultSize.y * constrainedScaling;
    
    bottomBoarder.transform.localPosition = new Vector3(0.0f, constrainedScaling * ( -topBoarder.DefaultSize.y + boarderOffset ) - 0.5f*height, 0.0f);
  }

  public void UpdateCamera(float height)
  {
    Vector2 displayWinSize = UtilsGameWindow.Size;
    
    float proportionalHeight = height / fullHeightInPixels;
    // Half the height is rounded to whole pixels and then doubled, so the viewport is an even
    // number of pixels and stays centred. Height 768 of 1536 on a 640-pixel window gives 160, so
    // 320 pixels and a view height of 0.5.
    float pixelHeight = Mathf.Round(proportionalHeight * displayWinSize.y * 0.5f);
    pixelHeight *= 2.0f;
    float viewHeight = pixelHeight / displayWinSize.y;
    
    // Popups taller than the screen are clamped to the full viewport.
    if (viewHeight > 1.0f)
    {
      viewHeight = 1.0f;
    }
    
    popUpBackgroundCamera.rect = new Rect(0.0f, (1.0f - viewHeight) / 2.0f, 1.0f, viewHeight);//force to height
    // Half the view in base units: a view height of 0.5 gives 384.
    popUpBackgroundCamera.orthographicSize = viewHeight * fullHeightInPixels / 2.0f;
  }

  // Show an external GameObject in the pop up area.
  // To do this "contents MUST BE ON THE HIDDEN LAYER" including all children.
  // 
  public void Show(float height, GameObject contents, Action<object, bool> callJustBeforeShow = null, object userData = null)
  {
    // Only logged. The new entry is still pushed and shown.
    if (showInProgress) Debug.LogError("Warning FEPopUp.Show called before last one finished");

    TFSoundMgr.Instance.PlayFESound( "AlertPopup", 1f, 1f );
    
    // Create popup, push to open list and set it up so it gets animated in.
    //  PushScreen when completed of tweens.   The entry on the list is moved to the closing list to tween out on a Hide command.
    //  PopScreen on completeion or tweens.
    //  
    PopUpDetails details = new PopUpDetails();
    details.height = height;
    details.showHide = contents;
    details.showUserData = userData;
    details.callJustBeforeShow = callJustBeforeShow;

    // only move to the layer if this is a new game object
    if ( popUpStack.Count == 0 || popUpStack[ popUpStack.Count - 1 ].showHide != contents ) {
        contents.transform.MoveToLayer(LayerMask.NameToLayer("hidden"));
    }

    UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
    // Each entry remembers the input mask from before it, and EndHide restores it.
    details.restoreLayerMask = user.LayerMask;
    popUpStack.Add(details);
    showInProgress = true;
    animating = true;
    // Input stays blocked until ShowNextPopUp opens the popup layers.
    user.LayerMask = 0;//turn them all off
    
    // First popup: re-enable the scene, start from zero height and alpha, and fade the alpha in
    // over 0.75 seconds.
    if ( popUpStack.Count == 1 )
    {
      // entering the pop up - so the fade it out else use exisiting one and use its AlphaScale to jump the alpha up to its current
      UtilsScene scene = GetComponent<UtilsScene>();
      scene.RenableRecursivelyDisabledGameObjects();

      Height = 0.0f;
      AlphaScale = 0.0f;

      if ( alphaTween != null )
      {
        alphaTween.destroy();//cancel that evil alphaTween we likely have from the switching within
      }

      GoTweenConfig config = new GoTweenConfig();
      config.floatProp( "AlphaScale", 1.0f );
      config.setEaseType( easeType );
	    config.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);//This goes before so any tweeners off the movement of the hole tween still have access
      alphaTween = Go.to( this, 0.75f, config );

      FEInfoBar.Instance.SetLayer( LayerMask.NameToLayer("unmaskedPopUp"));

      UpdateHeight();

      ShowNextPopUp( null );
    }
    else
    {
      // A popup is already open: shrink it to zero, then ShowNextPopUp swaps in the new one.
      DoTweenHeightTo(0.0f, ShowNextPopUp); 
      UpdateHeight();
    }
  }

  public void ShowNextPopUp(AbstractGoTween tween)
  {
    // first disable the layer mask for the current view, if it is another pop up (this will effect the divider backing)
    if ( popUpStack.Count > 1 ) {
        popUpStack[popUpStack.Count - 2].showHide.transform.MoveToLayer( LayerMask.NameToLayer( "hidden" ) );
        
        if ( popUpStack[ popUpStack.Count - 2 ].callJustBeforeShow != null ) {
            popUpStack[popUpStack.Count - 2].callJustBeforeShow( popUpStack[ popUpStack.Count - 2 ].showUserData, false );
        }
    }
    
    // now move to foreground
    popUpStack[popUpStack.Count - 1].showHide.transform.MoveToLayer(LayerMask.NameToLayer("maskPopUp"));
    
    if ( popUpStack[ popUpStack.Count - 1 ].callJustBeforeShow != null ) {
        popUpStack[ popUpStack.Count - 1 ].callJustBeforeShow( popUpStack[ popUpStack.Count - 1 ].showUserData, true );
    }
    
    DoTweenHeightTo(popUpStack[popUpStack.Count - 1].height, null);
    UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
    // Only the two popup layers take input while a popup is up.
    user.LayerMask = (1 << LayerMask.NameToLayer("maskPopUp")) | (1 << LayerMask.NameToLayer("unmaskedPopUp"));
    showInProgress = false;
    animating = false;
  }
  
  // A pop up is being closed.  Either one off many, or the last one to clean up.
  //  
  public void Hide(HideCompleted callback, object userData = null)
  {
      animating = true;
      TFSoundMgr.Instance.PlayFESound( "General_SlideBack", 1f, 1f );
      DoTweenHeightTo(0.0f, EndHide);
      
      // Only closing the last popup fades the backdrop alpha out.
      if ( popUpStack.Count == 1 )
      {
          if ( alphaTween != null ) {
              alphaTween.destroy();
          }

          GoTweenConfig config = new GoTweenConfig();
          config.floatProp( "AlphaScale", 0.0f );
          config.setEaseType( easeType );
          config.setUpdateType( GoUpdateType.TimeScaleIndependentUpdate );//This goes before so any tweeners off the movement of the hole tween still have access
          alphaTween = Go.to( this, 0.75f, config );
      }
      
      // Stored on the top entry and read by EndHide once the height tween finishes.
      popUpStack[popUpStack.Count - 1].callback = callback;
      popUpStack[popUpStack.Count - 1].userData = userData;
  }  

  public void TweenHeightTo(float height, Action<AbstractGoTween> onComplete = null)
  {
    // During a show, the height is stored on the entry and ShowNextPopUp tweens to it. onComplete
    // is dropped.
    if (showInProgress)
    {
      popUpStack[popUpStack.Count - 1].height = height;
      if (onComplete != null)
        Debug.LogError("!!! TweenHeightTo called whilst Show still completing onComplete callback will not be called");
    }
    else
    {
      DoTweenHeightTo(height, onComplete);
    }
  }  
  
  void DoTweenHeightTo(float height, Action<AbstractGoTween> onComplete)
  {
    // Only one tween may drive Height. A replaced tween never calls its onComplete.
    if(tween != null) {
      tween.destroy();
    }
      
    GoTweenConfig config = new GoTweenConfig();
    config.floatProp("Height", height);
    config.setEaseType(easeType);
    config.onComplete(onComplete);
		// Time-scale independent, so popups still animate while the game's time scale is zero.
		config.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);//This goes before so any tweeners off the movement of the hole tween still have access
    tween = Go.to(this, 0.4f, config);
  }

  public void EndHide(AbstractGoTween tween)
  {
    popUpStack[popUpStack.Count - 1].showHide.transform.MoveToLayer(LayerMask.NameToLayer("hidden"));

    if ( popUpStack[ popUpStack.Count - 1 ].callJustBeforeShow != null ) {
        popUpStack[ popUpStack.Count - 1 ].callJustBeforeShow( popUpStack[ popUpStack.Count - 1 ].showUserData, false );
    }

    // switch back things if the last pop up is closing.
    if ( popUpStack.Count == 1 ) {
        FEInfoBar.Instance.RestoreLayer();
        UtilsScene scene = GetComponent<UtilsScene>();
        scene.RecursivelyDisable();
    }
    tween = null;
    UIUser user = UtilsPrefabSingleton.instances["UIUser"].GetComponent<UIUser>();
    // Callback, user data and mask are read before the entry is removed.
    HideCompleted callback = popUpStack[popUpStack.Count - 1].callback;
    object userData = popUpStack[popUpStack.Count - 1].userData;
    user.LayerMask = popUpStack[popUpStack.Count - 1].restoreLayerMask;//restore layer maps
    
    popUpStack.RemoveAt(popUpStack.Count - 1);
    if ( popUpStack.Count > 0 )
    {
        popUpStack[popUpStack.Count - 1].showHide.transform.MoveToLayer(LayerMask.NameToLayer("maskPopUp"));
        DoTweenHeightTo(popUpStack[popUpStack.Count - 1].height, null);
    }

    animating = false;
    
    // The count is captured so that if the callback opens or closes popups, the revealed popup is
    // not re-notified.
    int count = popUpStack.Count;
        
    if (callback != null)
    {
      callback(userData);
    }
    
    if (popUpStack.Count > 0 && count == popUpStack.Count && popUpStack[popUpStack.Count - 1].callJustBeforeShow != null )//if Hide called whilst still popping up
    {
      popUpStack[popUpStack.Count - 1].callJustBeforeShow(popUpStack[popUpStack.Count - 1].showUserData, true);
    }
  }
  
  public class PopUpDetails
  {
    public float height;
    public LayerMask restoreLayerMask;
    // Game object holding contents in Hidden layer and all down the child tree
    // 
    public GameObject showHide;
    public HideCompleted callback;
    public object userData;
    public object showUserData;
    public Action<object, bool> callJustBeforeShow;
  }
  
  public delegate void HideCompleted(object userData);
  
  /// <summary>
  /// Returns null when no popup is on the stack.
  /// </summary>
  public static PopUpDetails GetCurrentPopupDetails()
  {
    return FEPopUp.Instance.DoGetCurrentPopupDetails();
  }

  private PopUpDetails DoGetCurrentPopupDetails()
  {
    if ( popUpStack.Count > 0 )
    {
      return popUpStack[popUpStack.Count - 1];
    }
    return null;
  }
}
