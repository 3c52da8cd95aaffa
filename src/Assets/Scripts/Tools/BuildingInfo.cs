/*
 * Slides a name panel up into view and back down. Start records the resting position and a target
 * 28 units higher. Show activates the panel and moves it up at 100 units per second, taking about
 * 0.28 seconds; Hide moves it down and deactivates it on arrival. While the panel is active, the
 * name is refreshed every frame from the tracked building.
 */
using UnityEngine;

public class BuildingInfo : MonoBehaviour 
{
    private Vector3 startPos;
    private Vector3 endPos;

    public UILabel name;
    public UILabel health;
    public UILabel damage;
    public UILabel armor;
    public UILabel life;

    private bool moving;

    private Building building;

    private float time = 1f;
    private float delta = 10f;


	void Start ()
    {
        startPos = transform.localPosition;
        endPos = transform.localPosition + new Vector3(0f, 28f, 0f);
	}
	
	void Update ()
    {
        if (moving)
        {
            Vector3 position = transform.localPosition;
            position.y += delta * Time.deltaTime;
            if (delta > 0 && position.y >= endPos.y)
            {
                position.y = endPos.y;
                moving = false;
            }
            if (delta < 0 && position.y <= startPos.y)
            {
                position.y = startPos.y;
                moving = false;
                gameObject.SetActive(false);
            }
            transform.localPosition = position;
        }
        
        // Building is a Unity component, so a destroyed one compares equal to null here and the
        // panel hides itself.
        if (building != null)
        {
            if (gameObject.activeSelf)
            {
                UpdateInfo();
            }
        }
        else
        {
            if (gameObject.activeSelf)
            {
                Hide();
            }
        }
	}

    public void SetBuildingInfo( Building building)
    {
        this.building = building;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        name.text = string.Empty + building.name;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        moving = true;
        delta = 100;
    }

    public void Hide()
    {
        moving = true;
        delta = -100;
    }
}
