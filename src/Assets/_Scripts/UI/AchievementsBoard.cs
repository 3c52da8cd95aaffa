/*
 * Shows the achievements as a paged grid. Start builds a fixed pool of AchievementItem rows once,
 * marks the board as inited and calls OnEnable, which shows page 0 and logs an analytics view.
 * Every page reuses the same pool: each slot's index plus the page offset gives an achievement id,
 * and slots past the last achievement are hidden. The next and previous buttons wrap around, and
 * Escape or the close button hands control back to MapSelect.
 */
using UnityEngine;
public class AchievementsBoard : MonoBehaviour
{
    public GameObject achievementItemPref;
    
    public UILabel pageText;

    public Transform centerBoard;
    public Transform achievementItems;
    public Transform pageButtons;

    private AchievementItem[] items;
    /// <summary>
    /// Rows times columns fixes the pool at 10 slots per page.
    /// </summary>
    static int ROWS = 5;
    static int COMLUMNS = 2;
    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so this flag makes it wait until the
    /// pool exists.
    /// </summary>
    bool inited;

    int pageCount = 0;
    int page = -1;

    public MapSelect mapSelect;
    void Start()
    {
        InitBoard();
        inited = true;
        OnEnable();
    }
    void OnEnable()
    {
        if (!inited)
        {
            return;
        }
        SetPage(0);
        EasyAnalytics.Instance.sendView("achievements");
    }
    void InitBoard()
    {
        Vector3 scale = centerBoard.localScale;
        scale.x = NGUIConfig.SCREEN_WIDTH - 20;
        centerBoard.localScale = scale;

        items = new AchievementItem[ROWS * COMLUMNS];
        int index = 0;

        for (int row = 0; row < ROWS; row++)
        {
            for (int comlumn = 0; comlumn < COMLUMNS; comlumn++)
            {
                GameObject button = Instantiate(achievementItemPref) as GameObject;
                items[index] = button.GetComponent<AchievementItem>();
                // Column 0 sits at -(SCREEN_WIDTH/2 - 30) and column 1 at 0; for a width of 960,
                // that is -450 and 0.
                float x = (comlumn - 1) * (NGUIConfig.SCREEN_WIDTH / 2 - 30);
                // Rows are centred on zero, 79 units apart: with 5 rows, row 0 is at y 158 and row
                // 4 at -158.
                float y = -(row - (ROWS - 1) / 2.0f)* 79;
                items[index].transform.parent = achievementItems;
                items[index].transform.localPosition = new Vector3(x, y, 0);
                items[index].transform.localScale = new Vector3(1, 1, 1);
                UISprite background = button.transform.FindChild("Background").GetComponent<UISprite>();

                Color color = new Color(1, 1, 1, 1);
                // Odd rows get a darker background so that rows alternate.
                if (row % 2 == 1)
                {
                    color = new Color(0.3f, 0.3f, 0.3f, 1);
                }
                background.color = color;
                scale = background.transform.localScale;
                // Left-column backgrounds are mirrored horizontally and moved by an offset that
                // depends on the screen width.
                if (comlumn == 0)
                {
                    scale.x = -scale.x;
                }
                if (comlumn == 0)
                {
                    background.transform.localPosition = new Vector3(NGUIConfig.SCREEN_WIDTH/2 - 480 - 30, 0, 0);
                }
                background.transform.localScale = scale;
                index++;
            }
        }
        // Ceiling division by the slot count: 23 achievements over 10 slots gives (23 + 9) / 10 =
        // 3 pages.
        pageCount = (UnitConfig.achievementValue.Length + ROWS * COMLUMNS - 1) / (ROWS * COMLUMNS);
    }
    void UpdatePage()
    {
        int index = 0;
        for (int row = 0; row < ROWS; row++)
        {
            for (int comlumn = 0; comlumn < COMLUMNS; comlumn++)
            {
                AchievementItem item = items[index];
                // Slot 3 on page 2 maps to achievement 3 + 10 * 2 = 23.
                int i = index + ROWS * COMLUMNS * page;
                if (i < AchievementData.ACHIEVEMENT_COUNT)
                {
                    item.gameObject.SetActive(true);
                    item.SetAchievement(i);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
                index++;
            }
        }
    }
    void SetPage(int page)
    {
        this.page = page;
        pageText.text = "" + (this.page + 1) + "/" + pageCount;
        UpdatePage();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnCloseButtonClick();
        }
    }

    public void OnPageButtonClick(GameObject button)
    {

        // Page buttons carry their zero-based page number as their GameObject name; a name that is
        // not a number makes int.Parse throw.
        int nextPage = int.Parse(button.name);
        SetPage(nextPage);
    }
    public void OnCloseButtonClick()
    {
        mapSelect.HideAchievementsBoard();
    }
    public void OnNextButtonClick()
    {
        int nextPage = page + 1;
        // Going past the last page wraps to page 0, and going below page 0 wraps to the last page.
        if (nextPage > pageCount - 1)
        {
            nextPage = 0;
        }
        SetPage(nextPage);
    }
    public void OnPrevButtonClick()
    {
        int prevPage = page - 1;
        if (prevPage < 0)
        {
            prevPage = pageCount - 1;
        }
        SetPage(prevPage);
    }
}
