/*
 * Turns touches on the camera into game actions, as a singleton that survives scene loads. With
 * one finger outside simulation mode, a tap selects a structure, and a second tap on it creates a
 * drag shell. Moving the finger snaps the shell to a half-unit grid and checks placement, and
 * lifting commits the move or build. With no shell, one finger pans the camera. In simulation mode
 * a tap drops an enemy outside the build areas. Two fingers pinch-zoom and pan, sharing
 * oldTouchPositions with the one-finger pan, and every touch path ends by clamping the camera.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class HandleTouch : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later copies destroy themselves and leave this reference in
    /// place.
    /// </summary>
    public static HandleTouch instance = null;

    // Camera bounds
    private float xMax = 25f;
    private float zMax = 20f;

    // Zoom bounds
    private float orthMin = 1f;
    private float orthMax = 11f;

    private GameController gameController;
    /// <summary>
    /// Invoked at the end of most taps, and at the start of a tap over UI, unless delayClickInvoke
    /// was set during the same tap.
    /// </summary>
    [HideInInspector]
    public UnityEvent clickEvent;

    /// <summary>
    /// False after a simulation-mode tap lands inside a build area; it stays false until the next
    /// tap begins and drives the tooltip on release.
    /// </summary>
    private bool canDrop = true;
    /// <summary>
    /// The currently selected structure; tapping it again while it stays selected picks it up into
    /// a drag shell.
    /// </summary>
    private GameObject dragObject;
    private StructureClass dragObjectClass;
    private Material dragObjectBaseMaterial;
    private Material dragObjectTurretMaterial;
    public GameObject dragShell;
    /// <summary>
    /// Non-null while a structure is being dragged, either an existing one being moved or a new one
    /// (dragShellClass.isNewStructure) waiting to be placed.
    /// </summary>
    private GameObject dragShellInstance;
    private S_Dragable dragShellClass;
    private Material dragShellBaseMaterial;
    private Material dragShellTurretMaterial;
    /// <summary>
    /// Screen-space box inset from each edge by 10% of the screen width; a held shell outside it
    /// scrolls the camera.
    /// </summary>
    private Vector2 cameraDragBoundsMax;
    private Vector2 cameraDragBoundsMin;
    private Vector3 zoomEndPosition;
    /// <summary>
    /// Zero marks no zoom animation running; any other value is the Time.time when ZoomToPosition
    /// was called.
    /// </summary>
    private float zoomStartTime;
    private float zoomOrthoSize;
    /// <summary>
    /// Placement result from the last Moved frame, read when the finger lifts.
    /// </summary>
    private bool canBuildHere;
    private bool hitAtLeastOneStructure;
    /// <summary>
    /// Set when a tap both selects a structure and collects nothing, so that tap's release does not
    /// fire clickEvent.
    /// </summary>
    public bool delayClickInvoke;

    /// <summary>
    /// True once the current touch has moved the camera, which stops the release from deselecting
    /// or hiding the map.
    /// </summary>
    private bool panned;


    /// <summary>
    /// Slot 1 being null means the last frame was one-finger (or no) input, and Pan and the pinch
    /// code each re-seed when they see the other's state.
    /// </summary>
    private Vector2?[] oldTouchPositions = {
            null,
            null
        };
    private Vector2 oldTouchVector;
    private float oldTouchDistance;


    private void Awake()
    {
        //Check if instance already exists
        if (instance == null)
        {
            //if not, set instance to this
            instance = this;
        }

        //If instance already exists and it's not this:
        else if (instance != this)
        {
            // A duplicate only appears when another scene instance wakes up, so the surviving
            // instance is told to look up the GameController again.
            Extensions.eError(this, "instance not null");
            //Destroy this, this enforces our singleton pattern so there can only be one instance of HandleTouch.
            Destroy(gameObject);
            instance.InitReferences();

            //Return so no double references
            return;
        }

        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);

        // Only the instance that is kept reaches this call, after being marked to persist.
        InitReferences();
    }

    public void InitReferences()
    {

        GameObject gameControllerObject;
        // Looks the controller up by tag, so a scene without a "GameController"-tagged object
        // leaves gameController null and logs an error.
        gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
        if (gameController == null)
        {
            Debug.LogError("Cannot Find Game Controller");
        }
    }

    // Use this for initialization
    void Start()
    {
        // The margin is 10% of the width on every side; on a 1080x1920 screen min is (108,108) and
        // max is (972,1812).
        cameraDragBoundsMin = new Vector2(Camera.main.pixelWidth * 0.1f, Camera.main.pixelWidth * 0.1f);
        cameraDragBoundsMax = new Vector2(Camera.main.pixelWidth * 0.9f, Camera.main.pixelHeight - Camera.main.pixelWidth * 0.1f);

    }

    // Update is called once per frame
    void Update()
    {
        // Runs the zoom animation before touch handling, so touches in the same frame act on the
        // updated camera.
        if (zoomStartTime != 0)
        {
            UpdateZoom();
        }

        // Quitting returns at once, so no touch handling runs that frame.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            gameController.QuitApplication();
            return;
        }

        //If there are no touches on the device...
        if (Input.touchCount == 0)
        {
            //... Reset the touch pos structure
            oldTouchPositions[0] = (null);
            // Clearing both slots makes the next Pan or pinch start from the new finger position
            // instead of jumping from an old one.
            oldTouchPositions[1] = (null);
        }
        else if (Input.touchCount == 1)
        {
            Touch oneTouch = Input.GetTouch(0);

            // UI touches return before SetClamp and before any game handling; only their Began
            // phase fires clickEvent and drops the selection.
            if (IsOverUIObject(oneTouch))
            {
                if (oneTouch.phase == TouchPhase.Began)
                {
                    delayClickInvoke = false;
                    dragObject = null;
                    if (clickEvent != null && !delayClickInvoke)
                    {
                        clickEvent.Invoke();
                    }
                }
                return;
            }
            if (!gameController.simulationMode)
            {
                switch (oneTouch.phase)
                {
                    case TouchPhase.Began:

                        gameController.SimulationModeBugCheck();

                        // With a new-structure shell out, touching down does not raycast, and it
                        // jumps straight to Moved so the shell snaps under the finger.
                        if (dragShellInstance != null && dragShellClass.isNewStructure)
                        {
                            goto case TouchPhase.Moved;
                        }

                        Ray ray = Camera.main.ScreenPointToRay(oneTouch.position);
                        // Hits are walked in array order; Sparq hits met before the first
                        // Structure hit are collected, and the first Structure hit ends the loop.
                        RaycastHit[] touchHits = Physics.RaycastAll(ray, 10);
                        hitAtLeastOneStructure = false;
                        panned = false;
                        delayClickInvoke = false;
                        for (int i = 0; i < touchHits.Length; i++)
                        {
                            RaycastHit hit = touchHits[i];
                            if (hit.collider.transform.gameObject.tag == "Structure")
                            {
                                hitAtLeastOneStructure = true;
                                if (dragObject == hit.transform.gameObject)
                                {
                                    dragObjectClass.HideStructure();
                                    CreateDragShell(dragObject, false);
                                    AudioManager.instance.PlayStructurePickup();


                                }
                                //cliked something else
                                else
                                {
                                    //unselect old thing
                                    if (dragObject != null)
                                    {
                                        dragObjectClass.HideMenu();
                                    }
                                    //reset old new thing
                                    dragObject = hit.transform.gameObject;
                                    dragObjectClass = dragObject.GetComponent<StructureClass>();
                                    // A structure whose stored energy is over the threshold
                                    // fraction of its capacity, and that isn't broken, gets
                                    // collected on tap instead of opening its menu.
                                    if (dragObjectClass.energyInStorage > Utils.ENERGY_COLLECTION_THRESHOLD * dragObjectClass.energyStorageCapacity
                                        && !dragObjectClass.broken)
                                    {

                                        // If the collect call returns zero, the menu opens as a
                                        // normal selection and the release skips clickEvent;
                                        // otherwise nothing stays selected.
                                        if(dragObjectClass.CollectEnergy()==0)
                                        {
                                            dragObjectClass.ShowMenu();
                                            delayClickInvoke = true;
                                        }
                                        else
                                        {
                                            dragObject = null;
                                        }


                                    }
                                    else
                                    {
                                        dragObjectClass.ShowMenu();
                                    }

                                }
                                // Only the first Structure hit is handled per tap.
                                break;
                            }
                            if (hit.collider.transform.gameObject.tag == "Sparq")
                            {
                                SparqInstance sparq = hit.transform.gameObject.GetComponent<SparqInstance>();
                                sparq.CollectMe();

                            }
                        }




                        break;
                    case TouchPhase.Moved:


                        if (dragShellInstance != null)
                        {

                            if (dragObjectClass != null)
                            {
                                dragObjectClass.HideMenu();
                            }

                            // For the orthographic camera only the x and z of the world point are
                            // used, and the height is forced to the drag height below.
                            Vector3 newPos = Camera.main.ScreenToWorldPoint(oneTouch.position);

                            // Fractional half of the x scale: scale 3 gives 0, and scale 2.5 gives
                            // 0.25, offsetting odd widths off the half grid.
                            float newScaleWidth = (dragShellInstance.transform.localScale.x % 1) / 2;

                            // Snaps to the 0.5 grid below x-0.5: x=3.3 with scale 3 gives
                            // floor(5.6)/2 = 2.5.
                            float newAdjustedPosX = (Mathf.Floor((newPos.x - .5f) * 2) / 2) + newScaleWidth;

                            // z shifts by half the depth before snapping, and adds 0.5 when zoomed
                            // out past 6.5: z=1.2 with depth 2 gives floor(5.4)/2 = 2.5, or 3.0 at
                            // ortho size 8.
                            float newAdjustedPosZ = (Mathf.Floor((newPos.z + .5f + dragShellInstance.transform.localScale.z/2) * 2) / 2) + newScaleWidth+(Camera.main.orthographicSize>6.5?.5f:0f);

                            // Plays the click only when the snapped cell changes, so it is heard
                            // once per grid step rather than every frame.
                            if (dragShellInstance.transform.position.x != newAdjustedPosX || dragShellInstance.transform.position.z != newAdjustedPosZ)
                            {
                                AudioManager.instance.PlayStructureMoveClick();

                            }

                            dragShellInstance.transform.position = new Vector3(newAdjustedPosX,
                                                     Utils.DRAG_STRUCTURE_Y_POSITION,
                                                     newAdjustedPosZ);
                            // Must not overlap an existing structure and must lie inside a build
                            // area.
                            canBuildHere = !gameController.IsOverlappingExisting(dragShellInstance) && gameController.IsInBuildArea(dragShellInstance);


                            if(dragShellClass != null)
                            {
                                dragShellClass.SetCanBuildHere(canBuildHere);

                            }

                        }
                        else if (Pan())
                        {
                            panned = true;
                        }


                        break;
                    case TouchPhase.Stationary:
                        //move the camera towards the drag shell while it is held near the screen edge
                        if (dragShellInstance != null && PositionNearScreenEdge(oneTouch.position))
                        {
                            // Moves the camera a deltaTime fraction of its x/z distance to the
                            // shell each frame, easing toward it while the finger is held near the
                            // edge.
                            transform.position += new Vector3((dragShellInstance.transform.position.x - transform.position.x) * Time.deltaTime,
                                                              0f,
                                                              (dragShellInstance.transform.position.z - transform.position.z) * Time.deltaTime);
                        }
                        break;
                    case TouchPhase.Ended:
                        if (dragShellInstance != null && !dragShellClass.isNewStructure)
                        {

                            // Releasing on the original cell changes nothing and shows no tooltip;
                            // the shell is still removed and the structure shown again.
                            if (dragShellInstance.transform.position.x != dragObject.transform.position.x
                                || dragShellInstance.transform.position.z != dragObject.transform.position.z)
                            {
                                if (canBuildHere)
                                {
                                    dragObject.transform.position = new Vector3(dragShellInstance.transform.position.x, Utils.STRUCTURE_Y_POSITION, dragShellInstance.transform.position.z);
                                    gameController.DelayCloudSyncAll();
                                }
                                else
                                {
                                    gameController.uiController.LaunchToolTip("Can't place structure there!", 0, -170, 300, 75, 3);
                                }

                            }
                            // The shell field is not cleared; Unity's overloaded null check treats
                            // it as null once the destroy completes at the end of the frame.
                            Destroy(dragShellInstance);
                            dragObjectClass.HideMenu();
                            dragObjectClass.ShowStructure();
                            dragObject = null;
                            gameController.uiController.ShowDragHud(false);

                        }


                        // Exclusive with the block above through isNewStructure, so a release
                        // handles one kind of shell.
                        if (dragShellInstance != null && dragShellClass.isNewStructure)
                        {
                            if (canBuildHere)
                            {
                                // The build request uses the shell's snapped x/z at structure
                                // height; whether it succeeds is left to the game controller.
                                gameController.TryBuildStructure(dragShellClass.shellOfType, new Vector3(dragShellInstance.transform.position.x, Utils.STRUCTURE_Y_POSITION, dragShellInstance.transform.position.z));

                            }

                            else
                            {

                                gameController.uiController.LaunchToolTip("Can't build structure there!", 0, -170, 300, 75, 3);
                            }
                            Destroy(dragShellInstance);
                            gameController.uiController.ShowDragHud(false);

                        }

                            //deselect if we havent hit anything
                        if (!hitAtLeastOneStructure && dragObjectClass &&  !panned)
                        {
                            // Touching empty ground without panning deselects; a pan leaves the
                            // selection and its menu open.
                            dragObjectClass.HideMenu();
                            dragObject = null;
                        }


                        // The map is hidden by any tap that did not pan.
                        if(!panned)
                        {
                            gameController.map.HideMap();
                        }

                        if (clickEvent != null && !delayClickInvoke)
                        {
                            clickEvent.Invoke();
                        }

                        break;
                }

            }


            else //If Simulation mode
            {

                switch (oneTouch.phase)
                {


                    case TouchPhase.Began:
                        panned = false;
                        delayClickInvoke = false;

                        Ray ray = Camera.main.ScreenPointToRay(oneTouch.position);
                        canDrop = true;
                        // The tap is refused if it falls in any build area, and the first match
                        // stops the search.
                        for (int i = 0; i < gameController.map.buildAreas.Count; i++)
                        {

                            if (gameController.TouchInObject2D(oneTouch, gameController.map.buildAreas[i].gameObject))
                            {

                                gameController.infoText.text += " can't drop here!!";
                                gameController.map.ShowMap();
                                AudioManager.instance.PlayCantDrop();
                                canDrop = false;
                                break;

                            }
                        }
                        if (canDrop)
                        {
                            // The enemy spawns at the ray origin's x/z, the point under the finger
                            // for the orthographic camera, at enemy height.
                            gameController.SpawnEnemy(new Vector3(ray.origin.x, Utils.ENEMY_Y_POSITION, ray.origin.z));
                            AudioManager.instance.PlayDropEnemy();
                            gameController.troopDroppedEvent.Invoke(0);

                            // The first accepted drop starts the simulation; later drops only add
                            // enemies.
                            if (!gameController.simulationUnderway)
                            {
                                gameController.BeginSimulation();
                            }
                        }
                        break;

                    case TouchPhase.Moved:

                        if (Pan())
                        {
                            panned = true;
                        }

                        break;
                    case TouchPhase.Ended:

                        if(!panned)
                        {
                            gameController.map.HideMap();
                        }
                        if (clickEvent != null && !delayClickInvoke)
                        {
                            clickEvent.Invoke();
                        }

                        // The tooltip is skipped while one is already showing, so repeated refused
                        // taps don't restack it.
                        if(!canDrop && !gameController.uiController.toolTipPanel.gameObject.activeSelf)
                        {
                            gameController.uiController.LaunchToolTip("Drop Enemies outside the build area!", 0, -180, 200, 75, 2);

                        }

                        break;

                }

            }
            // Every one-finger path that isn't over UI ends with the camera clamped.
            SetClamp();
        }
        else
        {
            //if over UI
            if (IsOverUIObject(Input.GetTouch(0)))
            {
                // Only the first touch is tested against the UI; a pinch starting on UI is ignored
                // entirely.
                return;
            }
            //If there are two touches on the device...
            if (oldTouchPositions[1] == null)
            {
                // ... store the position of both
                oldTouchPositions[0] = Input.GetTouch(0).position;
                // The first two-finger frame only records positions, so a pinch never jumps on its
                // first frame.
                oldTouchPositions[1] = Input.GetTouch(1).position;
                oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
            }
            else
            {

                // Returns before SetClamp and before updating the stored positions, on the frame
                // either finger lifts.
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
                {
                    return;
                }

                //Creat a vector to store the size of the screen
                Vector2 screen = new Vector2(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight);
                Vector2[] newTouchPositions = {
                    Input.GetTouch(0).position,
                    Input.GetTouch(1).position
                };

                Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;

                // (sum of both points - screen) * ortho / height is the old midpoint's offset from
                // the screen centre in world units. This step moves that point to the centre, and
                // the scaled zoom plus the subtraction below puts it under the new midpoint.
                transform.position += transform.TransformDirection((Vector3)((oldTouchPositions[0] + oldTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y));
                // Zoom scales by old/new finger distance: spreading from 200 to 400 pixels halves
                // the orthographic size, for example 6 to 3.
                GetComponent<Camera>().orthographicSize *= oldTouchDistance / newTouchDistance;
                transform.position -= transform.TransformDirection((Vector3)((newTouchPositions[0] + newTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y));

                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector = newTouchVector;
                oldTouchDistance = newTouchDistance;

            }
            SetClamp();
        }
    }

    bool Pan()
    {
        // Seeds the position and reports no pan on the first moving frame, or right after a pinch,
        // where slot 1 is still set.
        if (oldTouchPositions[0] == null || oldTouchPositions[1] != null)
        {
            oldTouchPositions[0] = Input.GetTouch(0).position;
            oldTouchPositions[1] = null;
            return false;
        }
        // ... and if it was the first movement...
        else
        {
            // Camera moves opposite the finger by 2*ortho/pixelHeight world units per pixel; at
            // size 5 and height 1000, a 30-pixel drag moves 0.3 units.
            Vector2 newTouchPositions = Input.GetTouch(0).position;


            //... Create a new Vector3 and...
            //... Move the camera in the opposite direction of the touch
            //    movement direction
            Vector3 moveDir = transform.TransformDirection(((Vector3)(oldTouchPositions[0] - newTouchPositions)) * GetComponent<Camera>().orthographicSize / GetComponent<Camera>().pixelHeight * 2);
            oldTouchPositions[0] = newTouchPositions;
            // Movement below 0.001 units doesn't count as a pan, so tiny jitter doesn't block
            // deselection or map hiding on release.
            if (moveDir.magnitude > 0.001f && !Mathf.Approximately(moveDir.magnitude, 0))
            {
                transform.position += moveDir;
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    ////////////////////////////////////////////////////////////////////
    //                          HELPER METHODS
    ////////////////////////////////////////////////////////////////////

    bool IsOverUIObject(Touch touch)
    {
        // A selected UI object also blocks game input unless it carries the "Pass Touch Through"
        // tag.
        if (EventSystem.current.IsPointerOverGameObject(touch.fingerId) || (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag != "Pass Touch Through")) 
        {
            return true;

        }
        return false;

    }


    // Sets the camera to be back at it's center position
    public void CenterCamera()
    {
        // 6.5 is also the size above which drag snapping adds its extra 0.5 on z.
        Camera.main.orthographicSize = 6.5f;
        transform.position = new Vector3(0.25f, transform.position.y, 0);

    }

    //ZoomToGameObject Overload for passing in a gameobject
    public void ZoomToGameObject(GameObject go, float zoomLevel = 3f)
    { 
        // The camera keeps its height; only x/z and orthographic size are animated.
        ZoomToPosition(go.transform.position, zoomLevel);
    }

    //ZoomToGameObject Overload for passing in a transform
    public void ZoomToTransform(Transform trans, float zoomLevel = 3f)
    {
        ZoomToPosition(trans.position, zoomLevel);
    }

    //Lower level ZoomTo methods that simply accepts a position and orthographic size
    public void ZoomToPosition(Vector3 pos, float zoomLevel=3f)
    {
        //sets the orthSize to zoomOrth so that the loader can access it
        zoomOrthoSize = zoomLevel;

        //sets the position to move towards so that the loader can access it
        zoomEndPosition = new Vector3(pos.x, transform.position.y, pos.z);

        //sets the start time so that the loader can interpolate and know when to fire
        zoomStartTime = Time.time;
    
    }

    //fires when the zoomStartTime is set 
    public void UpdateZoom()
    {
        //determined almost n completely by testing with a 1second timer
        if ((Time.time - zoomStartTime) < 1f)
        {
            // Lerps from the current values with t equal to elapsed seconds, so each frame closes
            // a growing share of what is left and the motion eases in.
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, zoomOrthoSize, Time.time - zoomStartTime);
            transform.position = Vector3.Lerp(transform.position, zoomEndPosition, Time.time - zoomStartTime);
        }
        else
        {
            Camera.main.orthographicSize = zoomOrthoSize;
            transform.position = zoomEndPosition;
            // After one second the camera snaps to the target exactly and the timer is reset to
            // zero, which stops Update from calling this.
            zoomStartTime = 0;
        }
    }

    public void CreateDragShell(GameObject structureObject, bool isNewStructure)
    {
        gameController.uiController.ShowDragHud(true);
        // An existing structure's shell starts on the structure itself; a new one starts under the
        // camera's x/z.
        dragShellInstance = Instantiate(dragShell, new Vector3(((!isNewStructure) ? structureObject.transform.position.x : (transform.position.x)),
                                                  Utils.DRAG_STRUCTURE_Y_POSITION,
                                                  (!isNewStructure) ? structureObject.transform.position.z : (transform.position.z))
                                             , structureObject.transform.rotation);

        // Copying scale matters because the drag snapping reads the shell's scale to offset odd
        // sizes.
        dragShellInstance.transform.localScale = structureObject.transform.localScale;
        dragShellClass = dragShellInstance.GetComponent<S_Dragable>();
        dragShellClass.Init(structureObject, isNewStructure);

        if(isNewStructure)
        {
            gameController.uiController.LaunchToolTip("Drag structure to an open space to begin the build!", 0, -170, 300, 75, 5);

        }
    }

    //Sets a clamp on the camera so that we cannot zoom or move outside of certain limits
    public void SetClamp()
    {
        // Clamps orthographic size to 1..11 and position to x within ±25 and z within ±20, keeping
        // the height.
        GetComponent<Camera>().orthographicSize = Mathf.Clamp(GetComponent<Camera>().orthographicSize, orthMin, orthMax);
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, -xMax, xMax), transform.position.y, Mathf.Clamp(transform.position.z, -zMax, zMax));
    }

    public bool PositionNearScreenEdge(Vector2 screenPosition)
    {
        if(screenPosition.x <= cameraDragBoundsMin.x || screenPosition.x >= cameraDragBoundsMax.x)
        {
            return true;
        }
        // Reuses the x of the lower bound for y, which is the same value since both were built
        // from 10% of the width.
        if (screenPosition.y <= cameraDragBoundsMin.x || screenPosition.y >= cameraDragBoundsMax.y)
        {
            return true;
        }
        return false;
    }
}
