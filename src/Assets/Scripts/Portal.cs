/*
 * Tracks a lane portal's health and mirrors it on a health bar that follows the portal each frame.
 * When health reaches zero it tells GameManager which lane lost its portal, then destroys the
 * portal and the bar.
 */
using UnityEngine;

public class Portal : MonoBehaviour {
	public float health;
	private float healthMax;
	public GameManager gameManager;
	public int laneId;
	private HealthBar healthBar;
	// Use this for initialization
	void Start () 
	{
		// Whatever health is set before Start becomes the maximum, so the bar rate is health over
		// that maximum: 50 of 200 gives 0.25.
		healthMax = health;
		CreateHealthBar();
	}

	public void OnAttacked(int damage)
	{
		health -=damage;
		if(health<=0)
		{
			gameManager.DestroyPortal(laneId);
			Destroy(gameObject);
			Destroy(healthBar.gameObject);
		}		
		else if(healthBar !=null)
		{
			healthBar.SetRate(health*1f/healthMax);
		}
	}

	private void OnMouseDown()
	{
		
	}

	void OnMouseUp()
	{
		gameManager.OnPortalClick(this);		
	}

	// Update is called once per frame
	void Update () {
		if(healthBar !=null)
		{
			healthBar.SetPosition(transform.position);
		}
	}
	
	protected void CreateHealthBar()
	{
		GameObject obj =Instantiate(GameManager.GetPrefabs("HealthBar"),Vector3.zero,Quaternion.identity) as GameObject;
		healthBar = obj.GetComponent<HealthBar>();
		healthBar.transform.parent = gameManager.healthBarGroup.transform;
		healthBar.gameManager = gameManager;
		healthBar.SetPosition(this.transform.position);
		healthBar.size = GetComponent<BoxCollider>().size;
	}
}
