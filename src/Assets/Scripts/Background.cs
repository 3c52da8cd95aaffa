using UnityEngine;

public class Background : MonoBehaviour {

	private GameManager gameManager;
	private bool mouseDown;
	private Vector3 mousePos;
	// Use this for initialization
	void Start () 
	{
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		BoxCollider bc = gameObject.AddComponent("BoxCollider") as BoxCollider;
		// Wide flat collider just below ground so clicks on empty ground reach this object.
		bc.size = new Vector3(300f, 1f, 300f);
		bc.center = new Vector3(0, -1f, 0);
		gameObject.AddComponent<CameraController>();

		RenderSettings.fogColor = new Color(0, 0, 0);
		RenderSettings.fogDensity = 0.003f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnMouseDown()
	{
		mouseDown = true;
		mousePos = Input.mousePosition;
	}
	
	public void OnMouseDrag()
	{
		// 16 is 4 pixels squared: moving at least 4 px counts as a drag and clears the selection.
		if((Input.mousePosition - mousePos).sqrMagnitude >= 16)
		{
			gameManager.SetSelectedObject(null);
		}
	}
	
	void OnMouseUp()
	{
		Vector3 dir = Camera.main.ScreenPointToRay(Input.mousePosition).direction; // get ray from screen to world
		RaycastHit hit;
		
		if(Physics.Raycast(Camera.main.transform.position, dir, out hit, 500f)) // check raycast
		{
			gameManager.OnBackgroundClick(new Vector3(hit.point.x, 0, hit.point.z)); // if ray hit an obstacle give focus to that obstacle
		}

		// Released within 4 px of the press counts as a click and clears both selections.
		if((Input.mousePosition - mousePos).sqrMagnitude < 16)
		{
			gameManager.SetSelectedObject(null);
			gameManager.SetSelectedUnit(null);
		}
		mouseDown = false;
	}
}
