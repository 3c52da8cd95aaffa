/*
 * Switches an encyclopedia screen between a towers board and an enemies board, with two toggle
 * buttons marking which one is showing. Opening the screen always starts on the towers board and
 * logs a view event. Next and Prev are passed to whichever board is active, and Escape or Close
 * hands control back to MapSelect.
 */
using UnityEngine;

public class EncyclopediaBoard : MonoBehaviour
{
    public MapSelect mapSelect;

    public TowersBoard towersBoard;

    public EnemiesBoard enemiesBoard;

    public UIToggleButton enemiesButton;

    public UIToggleButton towersButton;

    public GameObject buttons;

    private bool inited;

    /// <summary>
    /// Aspect ratios below 1.5 count as tablet-shaped. For example, 1024x768 gives 1.33 and is
    /// true, while 1136x640 gives 1.78 and is false.
    /// </summary>
    bool isIpad = ((float)Screen.width / (float)Screen.height) < 1.5f;

    // Use this for initialization
    void Start ()
    {
        inited = true;

        if (isIpad)
        {
            enemiesButton.transform.localPosition += new Vector3(-80,0,0);
        }

        // Unity runs OnEnable before Start on first activation, while inited is still false, so
        // the first setup is run here by hand.
        OnEnable ();
    }
    
    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            OnCloseButtonClick ();
        }
    }

    void OnEnable ()
    {
        if (!inited) {
            return;
        }
        
        ShowTowersBoard ();

        EasyAnalytics.Instance.sendView("encyclopedia");
    }

    /// <summary>
    /// Re-shows the buttons group; both click handlers call it before switching boards.
    /// </summary>
    public void HideBoards ()
    {
        buttons.SetActive (true);
    }
    
    void ShowEnemiesBoard ()
    {
        NGUITools.SetActive (enemiesBoard.gameObject, true);
        NGUITools.SetActive (towersBoard.gameObject, false);
        enemiesButton.SetEnabled (false);
        towersButton.SetEnabled (true);
        
        towersButton.SetActive (false);
    }
    
    void ShowTowersBoard ()
    {
        NGUITools.SetActive (enemiesBoard.gameObject, false);
        NGUITools.SetActive (towersBoard.gameObject, true);
        towersButton.SetEnabled (false);
        enemiesButton.SetEnabled (true);
        
        enemiesButton.SetActive (false);
    }
    
    public void OnTowersButtonClick (GameObject button)
    {
        // Each Show method calls SetEnabled(false) on the toggle of the board it shows, and a
        // click on a toggle whose component is disabled is ignored.
        if (!button.GetComponent <UIToggleButton>().enabled)
        {
            return;
        }
        
        HideBoards ();
        
        ShowTowersBoard ();
    }
    
    public void OnEnemiesButtonClick (GameObject button)
    {
        if (!button.GetComponent <UIToggleButton>().enabled)
        {
            return;
        }
        
        HideBoards ();
        ShowEnemiesBoard ();
    }
    
    public void OnNextButtonClick ()
    {
        if (towersBoard.gameObject.activeSelf)
        {
            towersBoard.OnNextButtonClick ();
        }
        
        if (enemiesBoard.gameObject.activeSelf)
        {
            enemiesBoard.OnNextButtonClick ();
        }
    }
    
    public void OnPrevButtonClick ()
    {
        if (towersBoard.gameObject.activeSelf)
        {
            towersBoard.OnPrevButtonClick ();
        }
        
        if (enemiesBoard.gameObject.activeSelf)
        {
            enemiesBoard.OnPrevButtonClick ();
        }
    }
    
    public void OnCloseButtonClick ()
    {
        mapSelect.HideEncyclopediaBoard ();
    }
}
