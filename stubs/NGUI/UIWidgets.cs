// Stands in for NGUI 2.x widgets: UIWidget, UILabel, UISprite, UITexture (no atlas, font or rendering).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    /// <summary>
    /// Only rounds the position here, unlike NGUI, which also sets the widget's scale to its pixel
    /// size.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public int lineWidth;

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName = "";
    [SerializeField] float mFillAmount = 1f;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
