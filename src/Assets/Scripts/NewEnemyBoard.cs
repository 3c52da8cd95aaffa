/*
 * Pops a board up by scaling it from 0.3 to full size, and shrinks it back when closed. Close
 * restores game speed and tweens the board down; OnCloseFinish then deactivates the board only if
 * the time scale is still 1 at that point.
 */
using UnityEngine;

public class NewEnemyBoard : MonoBehaviour
{
    private TweenScale tweenScale;

    public UISprite icon;
    public UILabel name;
    public UILabel description;


	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    public void Show()
    {
        gameObject.SetActive(true);
        // tweenScale is fetched on the first Show, and the close handler relies on it, so Show
        // must run before any close.
        if (tweenScale == null)
        {
            tweenScale = GetComponent<TweenScale>();
        }
        tweenScale.to = new Vector3(1, 1, 1);
        tweenScale.from = new Vector3(0.3f, 0.3f, 1);
        GetComponent<TweenScale>().Reset();
        GetComponent<TweenScale>().Play(true);
    }

    private void Close()
    {
        Time.timeScale = 1f;
        tweenScale.from = new Vector3(1, 1, 1);
        tweenScale.to = new Vector3(0.3f, 0.3f, 1);
        tweenScale.onFinished = OnCloseFinish;
        tweenScale.Reset();
        tweenScale.Play(true);
    }

    private void OnCloseFinish(UITweener tweener)
    {
        if (Time.timeScale == 1)
        {
            gameObject.SetActive(false);
        }
       
    }

    public void OnCloseNewEnenmyBoard()
    {
        if (tweenScale.enabled)
        {
            return;
        }
        Close();
    }
}
