/*
 * Draws a countdown ring whose fill grows from empty to full as time runs down. SetTime starts a
 * countdown. A totalTime of zero means there is no countdown, shows a full ring, and keeps Update
 * from dividing by zero.
 */
using UnityEngine;

public class IncommingButton : MonoBehaviour
{
    public Transform arrow;
    public float time;
    public float totalTime;
    public UISprite ring;

    public int id;

	void Start () 
    {
        ring.fillAmount = 1;
    }

    void Update()
    {
        if (totalTime == 0)
        {
            return;
        }
        time -= Time.deltaTime;
        if (time < 0)
        {
            time = 0;
        }
        // For totalTime 10 with 4 seconds remaining, the fill is 0.6.
        ring.fillAmount = (totalTime - time) / totalTime;
    }


    public void SetAngle(float angle)
    {
        
    }

    public void SetTime(float time)
    {
        totalTime = time;
        this.time = time;
        if (totalTime == 0)
        {
            ring.fillAmount = 1;
        }
        else
        {
            ring.fillAmount = (totalTime - time) / totalTime;
        }
    }
}
