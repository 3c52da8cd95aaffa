/*
 * Drives a skill button through a cooldown cycle. Start finds the child sprites, loads the skill's
 * config by GameObject name and calls SetUsed, so every skill begins on cooldown. Update (or
 * DegreeCoolDown) counts the cooldown down while the Top sprite shows the remaining fraction, then
 * re-enables the button and raises the icon. Clicking a locked skill fills the shared purchase
 * board and points its OK button at OnOkBuySkillClick. Clicking an unlocked, ready skill hands it
 * to GameManager.SetActiveSkill, and Use puts it back on cooldown and plays a sound. Subclasses
 * set recharge before calling base Start so the first cooldown uses their value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skill : MonoBehaviour
{
    public const string SHOK_TROOP = "ShockTroop";
    public const string BOMBARD = "Bombard";
    public const string MOBITURRET = "MobilTurret";
    public const string OVERCHARGE = "Overcharge";
    /// <summary>
    /// Both positions are replaced in Start from the icon's scene position.
    /// </summary>
    private Vector3 originPosition = new Vector3(1, 1, 1);
    private Vector3 activePosition = new Vector3(1.2f, 1.2f, 1);
    public GameManager gameManager;
    protected int level;
    protected float coolDownTime;
    protected float recharge = 4;
    protected UIImageButton button;
    protected Dictionary<string, object> config;
    protected Dictionary<string, object> soundConfig;
    protected UISprite background;
    Vector3 canUsePosition;
    public UISprite topRect;
    public UISprite icon;
    /// <summary>
    /// While false, Update does nothing, so the cooldown clock is frozen; DegreeCoolDown still
    /// reduces it.
    /// </summary>
    public bool start;
    public bool unlocked;

    private string description;
    Dictionary<string, object> display;

    public virtual void Start()
    {
        button = GetComponent<UIImageButton>();
        topRect = transform.FindChild("Top").GetComponent<UISprite>();
        icon = transform.FindChild("Icon").GetComponent<UISprite>();
        background = transform.FindChild("Background").GetComponent<UISprite>();

        originPosition = icon.transform.localPosition;
        // The icon rests at originPosition while cooling, 3 units higher when ready and 6 units
        // higher when selected.
        activePosition = originPosition + new Vector3(0, 6, 0);
        canUsePosition = originPosition + new Vector3(0, 3, 0);
        UpdateTopRect();

        // The config is looked up by the GameObject's name.
        config = UnitConfig.GetSkillConfig(name);
        if (config.ContainsKey("sound"))
        {
            soundConfig = config["sound"] as Dictionary<string, object>;
        }

        // The display section supplies the purchase board's title and description in
        // OnButtonClick.
        display = config["display"] as Dictionary<string, object>;

        // The skill starts on cooldown: with recharge 17 the button stays disabled for 17 seconds
        // of running time.
        SetUsed();
    }

    public virtual void Update()
    {
        if (!start)
        {
            return;
        }

        // The countdown runs only while the button is disabled; once it ends, the button stays
        // enabled until SetUsed.
        if (!button.enabled)
        {
            // cooldown
            if (coolDownTime > 0)
            {
                coolDownTime -= Time.deltaTime;
                UpdateTopRect();
                return;
            }
            else
            {
                button.enabled = true;
                topRect.gameObject.SetActive(false);
                icon.color = new Color(1, 1, 1, 1);
                icon.transform.localPosition = canUsePosition;
            }
        }
    }


    /// <summary>
    /// Hides a reused particle object after delay; the null check covers an object destroyed during
    /// the wait.
    /// </summary>
    protected IEnumerator InactiveParticle(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (obj != null)
        {
            obj.SetActive(false);
        }
    }

    public bool CanUse()
    {
        // The skill is ready exactly when the cooldown overlay is hidden, which happens when the
        // countdown ends.
        return !topRect.gameObject.activeSelf;
    }

    protected void UpdateTopRect()
    {
        // The fill is the remaining fraction: with recharge 4 and 1 second left, fillAmount is
        // 0.25.
        topRect.fillAmount = coolDownTime / recharge;
    }

    public void SetUsed()
    {
        // The deselect runs while the button may still be enabled, so the icon is reset to
        // originPosition again below.
        SetActive(false);
        coolDownTime = recharge;
        topRect.gameObject.SetActive(true);
        button.enabled = false;
        icon.color = new Color(0.6f, 0.6f, 0.6f, 1);
        icon.transform.localPosition = originPosition;
        UpdateTopRect();
    }

    public virtual void Use(Vector3 point)
    {
        SetUsed();
        PlaySound("use", point);
    }

    /// <summary>
    /// Lets other code shorten the cooldown; it clamps at zero and switches to the ready state the
    /// same way Update does.
    /// </summary>
    public void DegreeCoolDown(float deltaTime)
    {
        coolDownTime -= deltaTime;
        if (coolDownTime <= 0)
        {
            coolDownTime = 0;
            button.enabled = true;
            topRect.gameObject.SetActive(false);
            icon.color = new Color(1, 1, 1, 1);
            icon.transform.localPosition = canUsePosition;
        }
        UpdateTopRect();
    }

    public void OnOkBuySkillClick()
    {
        gameManager.HideBuySkillBoard();
        string productID = string.Empty;
        // The skill's name picks the store product to purchase.
        if (name == MOBITURRET)
        {
            productID = MyStoreKitGUIManager.SKILL_1;
        }
		if (name == OVERCHARGE)
        {
            productID = MyStoreKitGUIManager.SKILL_2;
        }


        MyStoreKitGUIManager.instance.PurchaseProduct(productID);
		EasyAnalytics.Instance.sendEventWith("buy skill", "click", name);
    }

    public void OnButtonClick()
    {
        if (!unlocked)
        {
            gameManager.ShowBuySkillBoard();
            // The board is shared, so the OK button is retargeted to this skill each time it
            // opens.
            gameManager.buySkillBoard.transform.FindChild("Title").GetComponent<UILabel>().text = display["name"] as string ;
            gameManager.buySkillBoard.transform.FindChild("Description").GetComponent<UILabel>().text = display["description"] as string;

            Transform okButton = gameManager.buySkillBoard.transform.FindChild("OkButton");
            okButton.GetComponent<UIButtonMessage>().target = gameObject;
            okButton.GetComponent<UIButtonMessage>().functionName = "OnOkBuySkillClick";
        }
        else
        {
            // An unlocked skill can be selected only after its cooldown has ended.
            if (button.enabled)
            {
                gameManager.SetActiveSkill(this);
            }
        }
    }

    public void SetActive(bool active)
    {
        if (active)
        {
            icon.transform.localPosition = activePosition;
            background.spriteName = "skill_bottom_selected";
        }
        else
        {
            if (button.enabled)
            {
                icon.transform.localPosition = canUsePosition;
            }
            else
            {
                icon.transform.localPosition = originPosition;
            }
            background.spriteName = "skill_bottom_diselected";
        }
    }

    public float GetRecharge()
    {
        return recharge;
    }

    public void PlaySound(string action, Vector3 position)
    {
        string sound = GetAudioName(action);
        if (sound == null)
        {
            return;
        }

        gameManager.PlaySound(sound, position);
    }

    /// <summary>
    /// soundConfig maps each action to a list of clip names plus a shared "path" prefix. With three
    /// clips, Random.Range(0, 3) returns index 0, 1 or 2 because the int upper bound is exclusive.
    /// The method returns null when there is no sound section, and PlaySound then plays nothing.
    /// </summary>
    public string GetAudioName(string action)
    {
        if (soundConfig == null)
        {
            return null;
        }

        List<object> list = soundConfig[action] as List<object>;
        string path =  (string)  soundConfig["path"];

        if (list.Count == 1)
        {
            return path + (string)list[0];
        }
        else
        {
            return path + (string)list[UnityEngine.Random.Range(0, list.Count)];
        }
    }

}
