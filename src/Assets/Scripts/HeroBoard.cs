/*
 * Runs the hero selection screen: a list of six hero icons, the details and power stars for the
 * hero in focus, and one button that selects, deselects or buys that hero. Focus changes through
 * SetSelectHero, which refreshes the details and then UpdateSelectButton. The chosen hero is
 * written straight to MapSelect.gameData.hero, where 0 means none and 1 to 6 name a hero. Hero ids
 * are 1-based, so arrays indexed by hero are read at id - 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroBoard : MonoBehaviour
{
    public GameObject buttonsGroup;
    
    public GameObject selectButton;

    public Transform[] powerGroups;

    public static HeroBoard instance;

    public MapSelect mapSelect;

    public UISprite markSprite;

    public UISprite rectSprite;

    public UILabel nameText;

    public UILabel descriptionText;

    public UILabel specialText;

    public UILabel enableHeroButtonText;

    public UISprite heroIcon;

    UISprite[] heroIcons;

    string selectedHero;

    /// <summary>
    /// Names of the list's child objects, in the same order as enabledHeroes.
    /// </summary>
    string[] heroesNames = new string[]
    {
        "Assault", 
        "Recon",
        "Engineer",
        "Support",
        "HeavyGunner",
        "Marksman"
    };

    public Transform heroList;

    private bool inited;

    public Transform topBoard;

    public Transform bottomBoard;

    bool isIpad = ((float)Screen.width / (float)Screen.height) < 1.5f;

    void Start ()
    {
        instance = this;
        inited = true;

        if (isIpad)
        {
            // On tablet-shaped screens the description wraps narrower and both boards are widened.
            descriptionText.lineWidth = 290;
            
            Vector3 scale = topBoard.localScale;
            scale.x = 540;
            topBoard.localScale = scale;
            
            scale = bottomBoard.localScale;
            scale.x = 570;
            bottomBoard.localScale = scale;
        }
        
        // OnEnable runs before Start on first activation while inited is false, so it is called
        // here once by hand.
        OnEnable ();
    }

    void InitHeroIcons ()
    {
        heroIcons = new UISprite[GameData.HERO_COUNT];
        for (int i = 0; i < GameData.HERO_COUNT; i++)
        {
            string heroName = heroesNames [i];
            Transform heroTransform = heroList.FindChild (heroName);
            heroIcons [i] = heroTransform.FindChild ("Icon").GetComponent <UISprite>();

            if (isIpad)
            {
                Vector3 position = heroTransform.transform.localPosition;
                // For example, x = 200 becomes 200 * 9 / 10 - 10 = 170.
                position.x = position.x * 9 / 10 - 10;
                heroTransform.transform.localPosition = position;
            }
        }
    }

    void UpdateHeroIcons ()
    {
        for (int i = 0; i < GameData.HERO_COUNT; i++)
        {
            int color = MapSelect.gameData.enabledHero ? 255 : 100;
            heroIcons [i].color = new Color (color, color, color, 255);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            OnDoneButtonClick ();
        }
    }

    void OnEnable ()
    {
        if (!inited)
        {
            return;
        }

        UpdateData ();

        int heroId = 0;

        // With no hero chosen (0), the focus falls back to the first hero.
        heroId = MapSelect.gameData.hero - 1;

        if (heroId < 0)
        {
            heroId = 0;
        }

        SetSelectHero (Hero.HERO_NAMES [heroId]);

        EasyAnalytics.Instance.sendView("hero room");
    }

    public void UpdateData ()
    {
        // Icons are looked up once, on first use.
        if (heroIcons == null)
        {
            InitHeroIcons ();
        }

        GameData data = MapSelect.gameData;

        int unusedStar = GameData.GetUnusedStar (MapSelect.slot);

        selectButton.SetActive (data.enabledHero);

        for (int i = 0; i < GameData.HERO_COUNT; i++)
        {
            string heroName = heroesNames [i];
            Transform tf = heroList.FindChild (heroName);

            Transform lockIcon = tf.FindChild ("LockIcon");

            // Locked heroes show a lock icon and a half-bright icon.
            lockIcon.gameObject.SetActive (!MapSelect.gameData.enabledHeroes [i]);

            float color = MapSelect.gameData.enabledHeroes [i] ? 1.0f : 0.5f;

            heroIcons [i].color = new Color (color, color, color, 1);
        }
    }

    public void UpdateSelectButton ()
    {
        GameData data = MapSelect.gameData;
        
        // The mark sits on the chosen hero's list entry, offset by (60, -40), and is hidden when
        // no hero is chosen.
        markSprite.gameObject.SetActive (data.hero > 0);

        string spriteName = "text_select";

        int heroId = Hero.GetHeroIdByName (selectedHero);

        // Locked heroes show a price label, except heroes 2 and 3, which show their own unlock
        // labels. Unlocked heroes show select, or deselect if already chosen.
        if (!MapSelect.gameData.enabledHeroes [heroId - 1])
        {
            spriteName = "text_price";
            if (heroId == 2)
            {
                spriteName = "text_unlock_hero_2";
            }
            if (heroId == 3)
            {
                spriteName = "text_unlock_hero_3";
            }
        }
        else
        {
            spriteName = "text_select";
            if (data.hero > 0 && heroId == data.hero)
            {
                spriteName = "text_deselect";
            }
        }
        
        if (data.hero > 0)
        {
            markSprite.transform.localPosition = 
                heroList.FindChild (Hero.GetHeroNameById (data.hero)).localPosition + new Vector3(60, -40, 0);
        }

        UISprite sprite = selectButton.transform.Find ("Label").GetComponent <UISprite>();
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect ();

        // OnSelectButtonClick checks this component's enabled flag to tell a purchase click from a
        // selection click.
        selectButton.GetComponent <UIImageButton>().SetEnabled (MapSelect.gameData.enabledHeroes [heroId - 1]);
    }

    public void SetSelectHero (string name)
    {
        selectedHero = name;
        nameText.text = name;
        heroIcon.spriteName = name + "_large";

        // Heroes without a description entry keep the previous text.
        Dictionary <string, object> description = UnitConfig.GetHeroDescription (name);

        if (description != null)
        {
            descriptionText.text = (string)description ["normal"];
            specialText.text = (string)description ["special"];
        }

        List <object> stars = UnitConfig.GetHeroStars (name);

        // Update star info
        UpdateStarInfo (stars);

        // Update rect highlight
        rectSprite.transform.localPosition = heroList.FindChild (name).localPosition;

        UpdateSelectButton ();
    }

    void UpdateStarInfo (List <object> stars)
    {
        for (int i = 0; i < 4; i++)
        {
            // Each of the four power groups gets a star count from config, read as a boxed long.
            // Its first starCount children are lit and the rest dimmed to 20/255; a count of 3
            // lights children 0 to 2.
            int starCount = (int)(long)stars [i];
            for (int j = 0; j < powerGroups [i].childCount; j++)
            {
                Transform starTransform = powerGroups [i].GetChild (j);
                UISprite sprite = starTransform.GetComponent <UISprite>();

                float color = j < starCount ? 1.0f : 20.0f / 255.0f;
                sprite.color = new Color (color, color, color, 1);
            }
        }
    }

    public void OnDoneButtonClick ()
    {
        mapSelect.HideHeroBoard ();
    }

    public void OnSelectButtonClick (GameObject button)
    {
        int heroId = 0;

        // A disabled button stands for a locked hero. Heroes 4 to 6 start a store purchase, lower
        // ids only log the click, and the method returns without changing the choice.
        if (!button.GetComponent <UIImageButton>().enabled)
        {
            heroId = Hero.GetHeroIdByName (selectedHero);
            if(heroId >= 4)
            {
                string pID = string.Empty;
                if (heroId == 4) {
                    pID = MyStoreKitGUIManager.HERO_1;
                }
                if (heroId == 5) {
                    pID = MyStoreKitGUIManager.HERO_2;
                }       
                if (heroId == 6) {
                    pID = MyStoreKitGUIManager.HERO_3;
                }           
                MyStoreKitGUIManager.instance.PurchaseProduct(pID);
            }

            EasyAnalytics.Instance.sendEventWith("buy hero", "click", selectedHero);
            return;
        }

        GameData data = MapSelect.gameData;
        // With heroes turned off in the save, clicks change nothing.
        if (!data.enabledHero)
        {
            return;
        }

        heroId = Hero.GetHeroIdByName (selectedHero);
        // Clicking the chosen hero again clears the choice to 0; any other hero becomes the
        // choice.
        if (data.hero == 0 || data.hero != heroId)
        {
            data.hero = Hero.GetHeroIdByName (selectedHero);
        }
        else
        {
            data.hero = 0;
        }

        // Refreshes the lock state and the button label to match the new choice.
        UpdateData ();
        UpdateSelectButton ();
    }

    public void OnHeroButtonClick (GameObject gameObject)
    {
        SetSelectHero (gameObject.name);
    }
}
