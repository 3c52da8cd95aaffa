/*
 * Pages through an eight-page instruction overlay, then shrinks the overlay and destroys it. Both
 * buttons are ignored while the scale tween is running, so clicks during an animation neither skip
 * pages nor start a second close.
 */
using UnityEngine;

public class Instruction : MonoBehaviour 
{
    private TweenScale tweenScale;
    public UISprite content;
    public UISprite nextBtn;
    public UISprite skipBtn;

    private const int TOTAL_PAGE = 8;
    private int page = 1;

	void Start ()
    {
        tweenScale = GetComponent<TweenScale>();
	}
	
	void Update ()
    {
	
	}
    public void OnNextButtonClick(GameObject button)
    {
        if(tweenScale.enabled)
        {
            return;
        }
        
        if (page == TOTAL_PAGE)
        {
            Close();
        }
        else
        {
            page++;
            content.spriteName = "instruction_" + page;
            // Reaching the last page hides Skip and turns Next into Done, so the following click
            // closes the overlay.
            if(page == TOTAL_PAGE)
            {
                skipBtn.gameObject.SetActive(false);
                nextBtn.spriteName = "text_done";
            }
        }
    }

    public void OnSkipButtonClick()
    {
        if (tweenScale.enabled)
        {
            return;
        }
        Close();

    }

    private void Close()
    {
        // Closing restores normal game speed before the shrink tween starts.
        Time.timeScale = 1f;
        tweenScale.from = new Vector3(1, 1, 1);
        tweenScale.to = new Vector3(0.2f, 0.2f, 1);
        tweenScale.onFinished = OnCloseFinish;
        tweenScale.Reset();
        tweenScale.Play(true);
    }

    private void OnCloseFinish(UITweener tweener)
    {
        Destroy(gameObject);
    }
}
