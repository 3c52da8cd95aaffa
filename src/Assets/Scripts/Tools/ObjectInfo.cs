/*
 * Shows details for the selected unit, barrack, citadel or tower. The panel slides 79 units up at
 * 200 units per second, taking about 0.4 seconds, and slides back down on Hide. SetObject stores
 * the object, fills the matching sub-panel once and shows only that sub-panel. Update then
 * refreshes that sub-panel every frame through UpdateInfo. An object of any other type is stored
 * but changes no sub-panel.
 */
using UnityEngine;

public class ObjectInfo : MonoBehaviour
{
    private Vector3 startPos;
    private Vector3 endPos;

    private bool moving;

    private object obj;

    private float time = 1f;
    private float delta = 20f;

    public UnitInfo unitInfo;
    public BarrackInfo barrackInfo;
    public TowerInfo towerInfo;

	// Use this for initialization
	void Start ()
    {
        startPos = transform.localPosition;
        endPos = transform.localPosition + new Vector3(0f, 79f, 0f);
	}
	
	// Update is called once per frame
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

        // obj is typed as object, so this is a plain reference comparison that Unity's
        // destroyed-object equality does not affect.
        if (obj != null)
        {
            if (gameObject.activeSelf)
            {
                UpdateInfo();
            }
        }
        else
        {
            // With nothing selected, the panel is switched off at once, without the slide.
            gameObject.SetActive(false);
            moving = false;
        }
    }

    private void UpdateInfo()
    {
        if (obj is Unit)
        {
            Unit u = (Unit) obj;
            
            // The cast to Unit makes this comparison use Unity's equality, so a destroyed unit
            // counts as null here and the panel is deactivated.
            if (u == null)
            {
                gameObject.SetActive(false);
            }

            unitInfo.UpdateInfo(u);
        }
        if (obj is Barrack)
        {
            Barrack b = (Barrack) obj;
            if (b == null)
            {
                gameObject.SetActive(false);
            }
            barrackInfo.UpdateInfo(b);
        }
        if (obj is Citadel)
        {
            Citadel c = (Citadel) obj;
            if (c == null)
            {
                gameObject.SetActive(false);
            }
            barrackInfo.UpdateInfo(c);
        }
        if (obj is Tower)
        {
            Tower t = (Tower) obj;
            if (t == null)
            {
                gameObject.SetActive(false);
            }
            towerInfo.UpdateInfo(t);
        }
    }

    public void SetObject(object obj)
    {
        this.obj = obj;
        // The type tests are separate ifs, so an object matching more than one type runs every
        // matching branch in order, and the last of them decides which sub-panel stays visible.
        if (obj is Unit)
        {
            Unit u = (Unit) obj;
            unitInfo.SetUnit(u);

            unitInfo.gameObject.SetActive(true);
            barrackInfo.gameObject.SetActive(false);
            towerInfo.gameObject.SetActive(false);
        }
        if (obj is Barrack)
        {
            Barrack b = (Barrack) obj;
            barrackInfo.SetBarrack(b);

            barrackInfo.gameObject.SetActive(true);
            unitInfo.gameObject.SetActive(false);
            towerInfo.gameObject.SetActive(false);
        }
        if (obj is Citadel)
        {
            Citadel c = (Citadel)obj;
            // Citadel has its own BarrackInfo overloads, and these show no respawn time.
            barrackInfo.SetBarrack(c);

            barrackInfo.gameObject.SetActive(true);
            unitInfo.gameObject.SetActive(false);
            towerInfo.gameObject.SetActive(false);
        }
        if (obj is Tower)
        {
            Tower t = (Tower) obj;
            towerInfo.SetTower(t);

            towerInfo.gameObject.SetActive(true);
            unitInfo.gameObject.SetActive(false);
            barrackInfo.gameObject.SetActive(false);
        }
    }

    public object GetObject()
    {
        return obj;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        moving = true;
        // Show and Hide only set the direction and speed; Update does the movement.
        delta = 200;
    }

    public void Hide()
    {
        moving = true;
        delta = -200;
    }
}
