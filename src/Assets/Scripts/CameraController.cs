/*
 * Pans and zooms the main camera over the board. Mouse scroll on desktop and a two-finger pinch
 * move it along Y between minimumY and maximumY, and a mouse or one-finger drag shifts it in X and
 * Z. Every move ends in UpdatePosition, which pulls the camera back inside the X and Z bounds and
 * then asks the GameManager to reposition its board and incoming group. Drag state lives in
 * touchDown and mousePos, which OnMouseDown sets and OnMouseUp or a two-finger touch clears.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
  bool touchDown = false;

  Vector3 mousePos;
  public GameManager gameManager;

  float minimumY = 120, maximumY = 220, max1 = 215, max2 = 183;
  float zoomZ = 4;
  float speed = 20;

  static int MAX_Z = 100;
  static int MIN_Z = -90;

  static int MAX_X = 100;
  static int MIN_X = -100;


  void Start()
  {
    gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

    float ratio = (Screen.width * 1.0f) / Screen.height;
    // Wider screens get a lower zoom-out ceiling. A 1.5 ratio gives 215, while 16:9 (about 1.778)
    // gives 215 - 1.01 * 32, about 182.7.
    maximumY = max1 - (ratio - 1.5f)/0.275f * 32;

    Vector3 pos = Camera.main.transform.position;
    pos.y = maximumY;
    Camera.main.transform.position =  pos;
    UpdatePosition();
  }

  void Update()
  {
    if (SystemInfo.deviceType == DeviceType.Desktop)
    {
      // zoom by scrolling
      if (Input.GetAxis("Mouse ScrollWheel") !=0)
      {
        // A positive scroll value zooms in: a value of 0.1 lowers the camera 2 units before the
        // clamp.
        Vector3 zoomPost = Camera.mainCamera.transform.position + new Vector3(0,-speed*Input.GetAxis("Mouse ScrollWheel"),0);
        if (zoomPost.y > maximumY)
          zoomPost.y = maximumY;


        if (zoomPost.y < minimumY)
          zoomPost.y = minimumY;


        Camera.mainCamera.transform.position = zoomPost;
        UpdatePosition();

      }
    }
    // two finger zoom
    if( Input.touchCount >=2)
    {
      // Clearing touchDown keeps a pinch from also counting as a drag, and dragging resumes only
      // after a fresh OnMouseDown.
      touchDown = false;
      Touch touch = Input.GetTouch(0);
      if(touch.phase == TouchPhase.Moved)
      {
        touch = Input.GetTouch(1);
        if(touch.phase == TouchPhase.Moved)
        {
          // Get movement of the finger since last frame
          Vector2 touchDeltaPosition =  Input.GetTouch(0).position - Input.GetTouch(1).position;
          Vector2 touchDeltaPosition2 =  Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);

          // The previous finger gap is rebuilt by subtracting each finger's deltaPosition.
          // Spreading from 200 to 240 pixels apart gives 40 and lowers the camera 20 units.
          float dis = touchDeltaPosition.magnitude - touchDeltaPosition2.magnitude;
          Vector3 zoomPost = Camera.mainCamera.transform.position + new Vector3(0,-dis/2,0);
          if (zoomPost.y > maximumY)
            zoomPost.y = maximumY;


          if (zoomPost.y < minimumY)
            zoomPost.y = minimumY;


          Camera.mainCamera.transform.position = zoomPost;
          UpdatePosition();
        }
      }
    }

  }

  public void OnMouseDown()
  {
    touchDown = true;
    mousePos = Input.mousePosition;
  }

  public void OnMouseDrag()
  {
    // dont drag if 2 fingers
    if (Input.touchCount >= 2)
      return;
    if (touchDown)
    {
      // Both pointer positions are projected at a depth equal to the camera's height. Their world
      // difference is then negated in X and Z so the board follows the pointer while the height
      // stays fixed.
      Vector3 _worldP1 = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,Camera.main.transform.position.y));
      Vector3 _worldP0 = Camera.mainCamera.ScreenToWorldPoint(new Vector3(mousePos.x,mousePos.y,Camera.main.transform.position.y));
      Vector3 _delta = _worldP1 - _worldP0;
      if(_delta != Vector3.zero)
      {
        _delta = new Vector3(-_delta.x, 0, -_delta.z);
        Camera.mainCamera.transform.position += _delta;
        UpdatePosition();
        // The anchor moves only after a nonzero shift, so the next drag frame measures from here.
        mousePos = Input.mousePosition;

      }

    }
  }

  /// <summary>
  /// Each ray runs up to 600 units from the camera through an edge midpoint, and a ray that misses
  /// leaves that side unchecked. A top-edge hit at z 112 moves the camera 12 units toward negative
  /// Z, and each later ray starts from the already corrected position.
  /// </summary>
  void UpdatePosition()
  {
      RaycastHit hit;
      Vector3 pos = new Vector3(Screen.width / 2, Screen.height, 0);
      Vector3 direct = Camera.main.ScreenPointToRay(pos).direction;
      if (Physics.Raycast(Camera.mainCamera.transform.position, direct, out hit, 600))
      {
        if (hit.point.z > MAX_Z)
        {
          Camera.mainCamera.transform.position -= new Vector3(0, 0, hit.point.z - MAX_Z);
        }
      }

      pos = new Vector3(Screen.width / 2, 0, 0);
      direct = Camera.main.ScreenPointToRay(pos).direction;
      if (Physics.Raycast(Camera.mainCamera.transform.position, direct, out hit, 600))
      {
        if (hit.point.z < MIN_Z)
        {
          Camera.mainCamera.transform.position -= new Vector3(0, 0, hit.point.z - MIN_Z);
        }
      }
      
      pos = new Vector3(0, Screen.height / 2, 0);
      direct = Camera.main.ScreenPointToRay(pos).direction;
      if (Physics.Raycast(Camera.mainCamera.transform.position, direct, out hit, 600))
      {
        if (hit.point.x < MIN_X)
        {
          Camera.mainCamera.transform.position -= new Vector3(hit.point.x - MIN_X, 0, 0);
        }
      }

      pos = new Vector3(Screen.width, Screen.height / 2, 0);
      direct = Camera.main.ScreenPointToRay(pos).direction;
      if (Physics.Raycast(Camera.mainCamera.transform.position, direct, out hit, 600))
      {
        if (hit.point.x > MAX_X)
        {
          Camera.mainCamera.transform.position -= new Vector3(hit.point.x - MAX_X, 0, 0);
        }
      }
    gameManager.UpdateBoardPostion();
    gameManager.UpdateIncommingGroup();
  }

  public void OnMouseUp()
  {
    touchDown = false;
  }
}
