// Stands in for NGUI 2.x tweens: UITweener (linear, once), TweenPosition, TweenScale.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public delegate void OnFinished(UITweener tween);

    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;
    float mFactor;
    float mLastRealTime;

    protected abstract void OnUpdate(float factor, bool isFinished);

    void OnEnable() { mLastRealTime = Time.realtimeSinceStartup; }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        // Progress is linear with no loop here, unlike NGUI's tweener, which applies its easing
        // method and style.
        mFactor += (duration > 0f ? 1f / duration : 1000f) * Mathf.Max(0f, now - mLastRealTime);
        mLastRealTime = now;
        if (mFactor <= 1f) { OnUpdate(mFactor, false); return; }
        mFactor = 1f;
        OnUpdate(mFactor, true);
        if (onFinished != null) onFinished(this);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        enabled = false;
    }

    /// <summary>
    /// The direction is ignored here, unlike NGUI's tweener, which plays backwards when forward is
    /// false.
    /// </summary>
    public void Play(bool forward)
    {
        if (!enabled) mLastRealTime = Time.realtimeSinceStartup;
        enabled = true;
        Update();
    }

    public void Reset()
    {
        mFactor = 0f;
        OnUpdate(mFactor, false);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f, bool isFinished) { transform.localPosition = from * (1f - f) + to * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f, bool isFinished) { transform.localScale = from * (1f - f) + to * f; }
}
