/*
 * Lets the player pan and zoom an orthographic camera over a map sprite, and moves the camera to a
 * requested point on its own. Awake measures the map's world bounds from its renderer. Update
 * either runs a cinematic glide toward cameraDestination, which MoveCamera sets, or handles a
 * one-finger drag, a two-finger pinch zoom and the glide after release. Both paths end in
 * LockCameraOnMap, which pushes the camera back until the map covers the screen and copies the
 * corrected position into cameraDestination.
 */
using UnityEngine;

public class LevelMapMove : MonoBehaviour {
    public static LevelMapMove current;
    public Camera selectedCamera;

    /// <summary>
    /// Taken from the selected camera in Awake. Cinematic moves go through it, while drag, glide
    /// and clamping move the camera transform directly.
    /// </summary>
    private CharacterController characterController;

    public bool IsCinematic = false;
    private Vector3 mapBottomLeft = Vector3.zero;
    private Vector3 mapTopRight = Vector3.zero;
    private Vector3 cameraDestination = Vector3.zero;

    /// <summary>
    /// A new touch sets _allowDrag and a pinch clears it. _isDragging records that the finger
    /// really moved, and _allowGlide, set on release after a drag, lets the idle branch glide.
    /// </summary>
    private bool _allowDrag = false;
    private bool _isDragging = false;
    private bool _allowGlide = false;

    private Vector3 _startDragPosition = Vector3.zero;
    private Vector2 _glideForce = Vector2.zero;

    void Awake()
    {
        current = this;

        characterController = selectedCamera.GetComponent<CharacterController>();

        Renderer renderer = gameObject.GetComponent<Renderer>();
        float mapWidth = renderer.bounds.size.x;
        float mapHeight = renderer.bounds.size.y;
        // The corners assume the map is centred on its transform position; for example, a width of
        // 40 at x 0 spans x from -20 to 20.
        mapBottomLeft = new Vector3(transform.position.x - mapWidth / 2, transform.position.y - mapHeight / 2, transform.position.z);
        mapTopRight = new Vector3(transform.position.x + mapWidth / 2, transform.position.y + mapHeight / 2, transform.position.z);
                
    }    
  
    void Update()
    {
        if (IsCinematic) //Checks if camera is moving on purpose
        {
            if (characterController.transform.position != cameraDestination) //checks if camera is at destination
            {                
                Vector3 direction = cameraDestination - characterController.transform.position;
                // Moves by twice the remaining offset per second, so steps shrink near the target:
                // 10 units away at 60 fps, the first step is about 0.33.
                characterController.Move(direction * Time.deltaTime * 2f); //move camera                
                LockCameraOnMap(); //camera dont excced Map                 
                if (Mathf.Abs(direction.x) < 0.5f && Mathf.Abs(direction.y) < 0.5f) //if camera is close enough to destination, stop 
                        IsCinematic = false;
            }  
            else
                IsCinematic = false;
            return; //skip regular move control
        }
        else //Regular move control
        {
            if (Input.touchCount == 1) //Check if only one finger is touching screen
            {
                //Swipe movment control
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began) //Get starting finger position
                {
                    _isDragging = false;
                    _allowDrag = true;
                    _allowGlide = false;
                    // The z of 10 is the depth passed to ScreenToWorldPoint. This drag baseline
                    // stays fixed for the whole gesture.
                    _startDragPosition = selectedCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 10));;
                }
                if (touch.phase == TouchPhase.Moved && _allowDrag) //Apply touch movement/delta
                {
                    Vector3 _currentDragPosition = selectedCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 10));
                    Vector3 _currentDragDelta = _currentDragPosition - _startDragPosition;
                    if (Mathf.Abs(_currentDragDelta.x) > 0f || Mathf.Abs(_currentDragDelta.y) > 0f) //set "is dragging" as true when moved delta is not zero
                        _isDragging = true;
                    _glideForce = new Vector2(_currentDragDelta.x,_currentDragDelta.y); //save glide force for smooth movment finish
                    // Moving the camera against the delta brings the finger's world point back to
                    // the start: a finger going from world x 2 to 3 shifts the camera by -1, so
                    // the map stays under the finger.
                    selectedCamera.transform.localPosition -= new Vector3(_currentDragDelta.x, _currentDragDelta.y, 0f); //apply drag to camera
                }   
                if (touch.phase == TouchPhase.Ended && _isDragging) //Allow smooth movements glide when releasing finger
                    _allowGlide = true;
            }
            if (Input.touchCount == 2)
            {
                //Pinch zoom control
                _allowGlide = false;
                // With _allowDrag cleared, lifting one finger of a pinch does not turn the other
                // into a drag until a new touch begins.
                _allowDrag = false;
                _glideForce = Vector2.zero;

                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                if (touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved) {
                    //get touch center screen position
                    Vector2 touchMiddlePos =  new Vector2((touchZero.position.x + touchOne.position.x) / 2,(touchZero.position.y + touchOne.position.y) / 2);
                    touchMiddlePos = selectedCamera.ScreenToWorldPoint(touchMiddlePos);

                    //zoom calculations
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
                    // Positive when the fingers spread, which lowers orthographicSize and zooms
                    // in. The size is held between 5 and 16.
                    float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;
                    selectedCamera.orthographicSize = Mathf.Clamp(selectedCamera.orthographicSize -= deltaMagnitudeDiff * Time.deltaTime,5,16);
                }
            }
            if (Input.touchCount == 0)
            {
                //Smooth movments. glide when the finger is released from the screen
                if (Mathf.Abs(_glideForce.x) > 0.5f || Mathf.Abs(_glideForce.y) > 0f)
                { 
                    if (_allowGlide)
                    {
                        // Each frame the force decays toward zero by 3 * deltaTime of itself, and
                        // the camera keeps moving against it as it did during the drag.
                        _glideForce = Vector2.Lerp(_glideForce, new Vector2(0f, 0f), Time.deltaTime * 3f);
                        selectedCamera.transform.position -= new Vector3(_glideForce.x, _glideForce.y, 0f);
                    }
                }
            }
            LockCameraOnMap(); //camera dont excced map
        }
    }

    /// <summary>
    /// Nudges the camera by Time.deltaTime world units per pass until the map's bottom-left corner
    /// sits at or beyond the screen's bottom-left, then does the same for the top-right corner
    /// against the screen size. The destination takes each corrected axis, so a cinematic move
    /// cannot keep pulling past the edge.
    /// </summary>
    private void LockCameraOnMap()
    {
        Vector3 _left = selectedCamera.WorldToScreenPoint(mapBottomLeft);
        while (_left.x > 0 || _left.y > 0)
        {
            _left = selectedCamera.WorldToScreenPoint(mapBottomLeft);
            if (_left.x > 0)
            {
                selectedCamera.transform.Translate(new Vector3(Time.deltaTime, 0f, 0f));
                cameraDestination.x = selectedCamera.transform.position.x;
            }
            if (_left.y > 0)
            {
                selectedCamera.transform.Translate(new Vector3(0f, Time.deltaTime, 0f));
                cameraDestination.y = selectedCamera.transform.position.y;
            }
        }
        Vector3 _right = selectedCamera.WorldToScreenPoint(mapTopRight);
        while (_right.x < Screen.width || _right.y < Screen.height)
        {
            _right = selectedCamera.WorldToScreenPoint(mapTopRight);
            if (_right.x < Screen.width)
            {
                selectedCamera.transform.Translate(new Vector3(-Time.deltaTime, 0f, 0f));
                cameraDestination.x = selectedCamera.transform.position.x;
            }
            if (_right.y < Screen.height)
            {
                selectedCamera.transform.Translate(new Vector3(0f, -Time.deltaTime, 0f));
                cameraDestination.y = selectedCamera.transform.position.y;
            }
        }
    }

    /// <summary>
    /// Update then ignores touch input until the camera is within 0.5 units of the point on both x
    /// and y. The z keeps the camera's current depth.
    /// </summary>
    public void MoveCamera(Vector2 newPos)
    {        
        cameraDestination = new Vector3(newPos.x,newPos.y, selectedCamera.transform.position.z);
        IsCinematic = true;
    }    
}
