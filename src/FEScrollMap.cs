/*
 * Pans and pinch-zooms an orthographic map camera from UIUser input. Drag callbacks turn pointer
 * movement into a world-space offset that SetDelta clips to the map bounds and stores in
 * calculatedCameraPos; LateUpdate then applies it, shifted, with the viewport narrowed to follow
 * the level select screen's horizontal offset. After release, the averaged drag velocity keeps the
 * camera moving in Update until damped, while throwClip decays over one second and shrinks the
 * overshoot Clip allows. ZoomIn and ZoomOut tween the camera size and GroupVisibility.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class FEScrollMap : UtilsMonoSceneSingleton<FEScrollMap>
{
   private Camera mapCamera;
   private Vector3 dragStartPoint;
   private Vector3 dragStartOtherPoint;
   private Vector3 dragStartOutControl;
   private Vector3 dragStartInControl;
   UIUser user;
   BoxCollider boxCollider;
   private Vector3 startDragPos;
   private Vector3 startCameraPos;
   private Vector3 lastDelta;
   private Vector3 velocity;

   public float distanceToBike = 0.9f;

   public float minX = -100;
   public float maxX = 1000;
   public float minY = -100; 
   public float maxY = 1000;

   public LayerMask layerMask;

   bool scaling = false;
   float startDistance;
   float startSize;
   private bool autoScale;
   public float throwDampening = 2;
   public float marginSize = 10;
   public float marginDampening = 2;
   int waitForZoom;

   float groupVisibility = 0f;
   public float groupDetailVisibleRange = 100f;
   UtilsRollingAverage.RAFloat scale = new UtilsRollingAverage.RAFloat(4, 0);
   UtilsRollingAverage.RAVector3 velocityRolling = new UtilsRollingAverage.RAVector3(4, 2);
   public float autoScaleDampening = 2;

   public float maxSize = 30.0f;
   public float minSize = 5.0f;

   public float zoomedInSize = 5;
   public float minDuringDragSize = 5;
   public float maxDuringDragSize = 35;
   public bool CurrentZoomInState
   {
      get
      {
         return currentZoomStateIn;
      }
   }
   bool currentZoomStateIn = false;
   public void ZoomIn()
   {
      ZoomIn(false);
   }
   /// <summary>
   /// No-op when already zoomed in; otherwise it ends any pinch or throw, sets or tweens the size
   /// to minSize, and tweens GroupVisibility to 1 by property name.
   /// </summary>
   public void ZoomIn(bool instant)
   {
      if (currentZoomStateIn)
      {
         return;
      }
      if (!instant)
      {
         TFSoundMgr.Instance.PlayFESound("General_SlideForward");
      }
      scaling = false;
      thrown = false;
      currentZoomStateIn = true;
      if (instant)
      {
         mapCamera.orthographicSize = minSize;
      }
      else
      {
         Go.to(mapCamera, 0.5f, new GoTweenConfig().floatProp("orthographicSize", minSize).setEaseType(GoEaseType.SineOut));
      }
      Go.to(this, 0.5f, new GoTweenConfig().floatProp("GroupVisibility", 1f).setEaseType(GoEaseType.SineOut));       
   }
   public void ZoomOut()
   {
      ZoomOut(false);
   }
   public void ZoomOut(bool instant)
   {
      // Mirrors ZoomIn toward maxSize and GroupVisibility 0, but leaves scaling and thrown as they
      // are.
      if (!currentZoomStateIn)
      {
         return;
      }
      if (!instant)
      {
         TFSoundMgr.Instance.PlayFESound("General_SlideBack");
         TFSoundMgr.Instance.PlayFESound("SquealBack");
      }
      currentZoomStateIn = false;
      if (instant)
      {
         mapCamera.orthographicSize = maxSize;
      }
      else
      {
         Go.to(mapCamera, 0.5f, new GoTweenConfig().floatProp("orthographicSize", maxSize).setEaseType(GoEaseType.SineOut));      
      }
      Go.to(this, 0.5f, new GoTweenConfig().floatProp("GroupVisibility", 0f).setEaseType(GoEaseType.SineOut)); 
   }
   public float GroupVisibility
   {
      get
      {
         return groupVisibility;
      }

      set
      {
         groupVisibility = value;
      }
   }
   public float GetGroupDetailsVisibility(float scale)
   {
      // Example with minSize 5 and range 100: a size of 30 gives 1 - 25/100 = 0.75, and the result
      // is the smallest of that, the given scale and groupVisibility.
      float zoomScale = mapCamera.orthographicSize - minSize;
      zoomScale = 1f - Mathf.Min(zoomScale, groupDetailVisibleRange) / groupDetailVisibleRange;
      return Mathf.Min(Mathf.Min(scale, zoomScale), groupVisibility);
   }

   public override void Init()
   {
      mapCamera = GetComponent<Camera>();
      calculatedCameraPos = mapCamera.transform.position;
   }

   bool enabledScrollMap = false;
   /// <summary>
   /// Disabling first and then calling EnableScrollMap runs its one-time collider and UIUser lookup
   /// and camera registration; registration needs mapCamera already set by Init.
   /// </summary>
   void Start()
   {
      enabled = false;
      EnableScrollMap(true);
   }

   void OnDestroy()
   {
      EnableScrollMap(false);
   }

   void Update()
   {
      if (Time.deltaTime == 0f)
      {
         return;
      }
      // Four times the half-height is twice the visible height, so the collider keeps covering the
      // view at any zoom.
      boxCollider.size = new Vector3(mapCamera.orthographicSize * 4f, mapCamera.orthographicSize * 4f, 0.1f);
      if (thrown)
      {
         // The throw ends only when velocity has damped out and throwClip has reached zero; until
         // then the offset keeps advancing by velocity times the frame time.
         if (DampenVelocity(Time.deltaTime) && throwClip == 0f)
         {
            thrown = false;
         }
         throwClip = Mathf.Max(0, throwClip - Time.deltaTime);
         SetDelta(lastDelta + velocity * Time.deltaTime);
      }
      if (autoScale)
      {
         if (mapCamera.orthographicSize < minSize)
         {
            // Lerps back into range and snaps once within 0.02 of the limit, which also ends
            // auto-scaling.
            mapCamera.orthographicSize = Mathf.Lerp(mapCamera.orthographicSize, minSize, Time.deltaTime * autoScaleDampening);
            if (minSize - mapCamera.orthographicSize < 0.02f)
            {
               mapCamera.orthographicSize = minSize;
               autoScale = false;
            }
         }
         else if (mapCamera.orthographicSize > maxSize)
         {
            mapCamera.orthographicSize = Mathf.Lerp(mapCamera.orthographicSize, maxSize, Time.deltaTime * autoScaleDampening);
            if (mapCamera.orthographicSize - maxSize < 0.02f)
            {
               mapCamera.orthographicSize = maxSize;
               autoScale = false;
            }
         }
      }
      // Example: a size of 30 gives about 0.039.
      FERemoveScale.scale = mapCamera.orthographicSize / 768f;
   }

   private bool DampenVelocity(float deltaTime)
   {
      if (deltaTime == 0f)
      {
         return false;
      }
      // Moves a deltaTime times throwDampening fraction toward zero each frame; below a speed of
      // 0.02 (squared 0.0004) it snaps to zero and reports done.
      velocity = Vector3.Lerp(velocity, Vector3.zero, deltaTime * throwDampening);
      if (velocity.sqrMagnitude < 0.0004f)
      {
         velocity = Vector3.zero;
         return true;
      }
      return false;
   }

   private void OnPress(UIUser user)
   {
      thrown = false;
      autoScale = false;
      user.StartDrag();
   }

   public void OnDrag(UIUser user)
   {
      if (!this.enabled)
      {
         return;
      }
      // Starting a drag ends any throw, records the pan start from the pointer's over position,
      // zooms out and hides the level group before checking for a pinch.
      thrown = false;
      user.Dragging = true;
      StartDragPosition(true);
      scaling = false;
      ZoomOut();

      FELevelGroup.Instance.Hide();
      DoScaling();
   }

   private void StartDragPosition(bool startOfDrag)
   {
      // The camera position and pointer position at this moment become the origin that later drag
      // offsets are measured from.
      lastDelta = velocity = Vector3.zero;
      velocityRolling.Start(lastDelta);
      startCameraPos = calculatedCameraPos;
      if (!startOfDrag)
      {
         startDrag = user.HoverDetails.position;
      }
      else
      {
         startDrag = user.OverDetails.position;
      }
   }

   // we do all our scaling code as if it was dragging so we or'ed calling this before checking the drag flag
   private bool DoScaling()
   {
      if (!scaling)
      {
         // A pinch needs both pointer 0 and pointer 1 to be valid; startSize is refreshed on every
         // call until one begins.
         scaling = user.GetPositionValid(1) && user.GetPositionValid(0);

         if (scaling)
         {
            waitForZoom = 2;
            startDistance = Vector3.Distance(user.GetPosition(0), user.GetPosition(1));
            startDistance = Mathf.Max(1, startDistance);
         }
         startSize = mapCamera.orthographicSize;
      }
      if (scaling)
      {
         if (user.GetPositionValid(1) && user.GetPositionValid(0))
         {
            float distance = Vector3.Distance(user.GetPosition(0), user.GetPosition(1));
            Debug.Log("dist=" + distance + " startdist=" + startDistance + " " + user.GetPosition(0) + " " + user.GetPosition(1));
            // ignore the first starting distance
            if (waitForZoom >= 0)
            {
               if (waitForZoom == 2)
               {
                  scale.Start(distance);
               }
               else
               {
                  scale.Add(distance);
               }
               // after the second coordinates read the start distance from the half
               if (waitForZoom == 0)
               {
                  // The first three pinch readings only seed the average; on the third the current
                  // distance becomes the baseline and the average restarts from the size, so
                  // waitForZoom runs 2, 1, 0 before zooming.
                  startDistance = distance;
                  scale.Start(startSize);
               }
               --waitForZoom;
            }
            else
            {
               // Example: startSize 20, startDistance 100 and distance 200 give 10, so spreading
               // the fingers zooms in; the result is clamped to the during-drag range and
               // averaged.
               float adjustment = distance / startDistance;
               float newSize = startSize / adjustment;
               newSize = Mathf.Min(maxDuringDragSize, newSize);
               newSize = Mathf.Max(minDuringDragSize, newSize);
               scale.Add(newSize);
               Debug.Log("Add=" + newSize + " average=" + scale.Average);
               mapCamera.orthographicSize = scale.Average; 
            }
         }
         else
         {
            // Losing a pointer ends the pinch and restarts panning from the hover position.
            FinishScaling();
            StartDragPosition(false);
         }
      }
      return scaling;
   }

   public void OnDragUpdate(UIUser user)
   {
      throwClip = 1f;
      if (!DoScaling())
      {
         Vector3 zero = mapCamera.ScreenToWorldPoint(Vector3.zero);
         Vector3 one = mapCamera.ScreenToWorldPoint(new Vector3(1, 0, 0));
         // World width of one screen pixel, used to turn pixel offsets into map units.
         float screen1Scale = one.x - zero.x;
         Vector3 delta = new Vector3(user.Position.x - startDrag.x, user.Position.y - startDrag.y, 0);
         delta.x *= screen1Scale;
         delta.y *= screen1Scale;
         SetDelta(delta);
      }
      else
      {
         // Passing the last offset again gives zero velocity and holds the position during a
         // pinch.
         SetDelta(lastDelta);
      }
   }

   public Vector3 Position
   {
      get
      {
         return calculatedCameraPos;
      }
      set
      {
         calculatedCameraPos = value;
      }
   }

   private float throwClip;

   private void SetDelta(Vector3 delta)
   {
      if (Time.deltaTime == 0f)
      {
         return;
      }

      Vector3 tempPos = startCameraPos;
      // Per-frame velocity feeds a rolling average that OnDragRelease uses as the throw speed; the
      // zero deltaTime check above avoids dividing by zero.
      velocity = (delta - lastDelta) / Time.deltaTime;
      velocityRolling.Add(velocity);
      lastDelta = delta;
      tempPos = Clip(tempPos - delta, throwClip);
      // Keep the camera's original Z value
      tempPos.z = startCameraPos.z;
      calculatedCameraPos = tempPos;
   }

   // Ease function - Cubic In
   public static float easeInCubic(float start, float end, float value)
   {
      // With start 0 this is end times value cubed; a clip of 0.5 gives an eighth of marginSize.
      end -= start;
      return end * value * value * value + start;
   }

   Vector2 startDrag;
   Vector3 calculatedCameraPos;

   public Vector3 Clip(Vector3 pos, float clip)
   {
      float marginX = 0; 
      float marginY = 0;
      float scale = easeInCubic(0, marginSize, clip);
      Vector2 xy = pos;

      float x = pos.x;
      // Overshoot past a bound is compressed: with marginSize 10, marginDampening 2 and clip 1,
      // scale is 10 and an overshoot of 5 becomes 5 / 20 * 10 = 2.5; overshoots above 20 stop at
      // 10.
      if (x - marginX < minX)
      {
         x -= marginX;
         x = minX - x;
         if (x > scale * marginDampening)
         {
            x = minX - scale;
         }
         else 
         {
            x /= scale * marginDampening;
            x *= scale;
            x = minX - x;
         }
         x += marginX;
      }
      else if (x + marginX > maxX)
      {
         x += marginX;
         x -= maxX;
         if (x > scale * marginDampening)
         {
            x = maxX + scale;
         }
         else 
         {
            x /= scale * marginDampening;
            x *= scale;
            x = maxX + x;
         }
         x -= marginX;
      }
      xy.x = x;
      float y = xy.y;
      if (y - marginY < minY)
      {
         y -= marginY;
         y = minY - y;
         if (y > scale * marginDampening)
         {
            y = minY - scale;
         }
         else 
         {
            y /= scale * marginDampening;
            // Unlike x, y uses a sine curve: the same overshoot of 5 gives sin(0.25 * pi / 2) *
            // 10, about 3.83.
            y = Mathf.Sin(y * Mathf.PI / 2);
            y *= scale;
            y = minY - y;
         }
         y += marginY;
      }
      else if (y + marginY > maxY)
      {
         y += marginY;
         y -= maxY;
         if (y > scale * marginDampening)
         {
            y = maxY + scale;
         }
         else 
         {
            y /= scale * marginDampening;
            y = Mathf.Sin(y * Mathf.PI / 2);
            y *= scale;
            y = maxY + y;
         }
         y -= marginY;
      }
      xy.y = y;
      // The Vector2 return drops z to zero; SetDelta restores it.
      return xy;
   }

   bool thrown = false;
   public void OnDragRelease(UIUser user)
   {
      thrown = true;
      throwClip = 1f;
      FinishScaling();
      velocity = velocityRolling.Average;
}

   private void FinishScaling()
   {
      scaling = false;
      // Auto-scaling resumes only when the size ended outside the min to max range.
      autoScale = mapCamera.orthographicSize > maxSize || mapCamera.orthographicSize < minSize;
   }

   public void OnDrop(UIUser user)
   {
      OnDragRelease(user);
   }

   public void EnableScrollMap(bool enable)
   {
      // Registers the map camera with UIUser's camera list once and removes it on disable; the
      // enabledScrollMap flag stops duplicate adds or removals.
      this.enabled = enable;
      if (enable)
      {
         if (!enabledScrollMap)
         {
            boxCollider = gameObject.GetComponent<BoxCollider>();
            this.user = FindObjectOfType(typeof(UIUser)) as UIUser;
            if (user && mapCamera)
            {
               user.Cameras.Add(mapCamera);
            }
            enabledScrollMap = true;
         }
      }
      else
      {
         if (enabledScrollMap)
         {
            if (user && mapCamera)
            {
               user.Cameras.Remove(mapCamera);
            }
            enabledScrollMap = false;
         }
      }
   }

   // move the position of our camera appropriately to match the width we extend beyond.
   public void LateUpdate()
   {
      // update camera rect
      Camera cam = UtilsPrefabSingleton.instances["GUI_Camera"].GetComponent<Camera>();
      float screenWidth = UtilsGameWindow.Size.x / UtilsGameWindow.Size.y;

      float halfmapwidth = cam.orthographicSize * screenWidth;
      // Screen offset as a fraction of the visible width; e.g. 0.25 gives a viewport from x 0.25
      // with width 0.75, while a negative fraction trims the right side instead.
      float screenposmapunits = FELevelSelectMapScreen.Instance.transform.localPosition.x / (halfmapwidth * 2);
      Rect rect;
      if (screenposmapunits < 0)
      {
         rect = new Rect(0, 0, 1 + screenposmapunits, 1.0f);
      }
      else
      {
         rect = new Rect(screenposmapunits, 0, 1 - screenposmapunits, 1.0f);
      }
      mapCamera.rect = rect;

      Vector3 mapPos = calculatedCameraPos;
      // Moves the camera left by that fraction of its own half-width, or right for a negative
      // fraction.
      mapPos.x -= screenposmapunits * mapCamera.orthographicSize * screenWidth;
      mapCamera.transform.localPosition = mapPos;
   }
}
