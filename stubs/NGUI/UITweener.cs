// Stands in for NGUI 2.x tweens: UITweener (linear, once), TweenPosition, TweenScale.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public delegate void OnFinished(UITweener tween);

    public float duration = 1f;
    public float delay;
    public bool ignoreTimeScale = true;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public OnFinished onFinished;
    float mFactor;
    float mDirection = 1f;
    bool mStarted;
    float mStartTime;
    float mLastRealTime;

    protected abstract void OnUpdate(float factor, bool isFinished);

    void OnEnable() { mLastRealTime = Time.realtimeSinceStartup; }

    void Update()
    {
        float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        float delta = ignoreTimeScale ? Mathf.Max(0f, now - mLastRealTime) : Time.deltaTime;
        mLastRealTime = Time.realtimeSinceStartup;
        if (!mStarted) { mStarted = true; mStartTime = now + delay; }
        if (now < mStartTime) return;
        mFactor += mDirection * (duration > 0f ? 1f / duration : 1000f) * delta;
        if (mFactor <= 1f && mFactor >= 0f) { OnUpdate(mFactor, false); return; }
        mFactor = Mathf.Clamp01(mFactor);
        OnUpdate(mFactor, true);
        if (onFinished != null) onFinished(this);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        if (mFactor == 1f && mDirection > 0f || mFactor == 0f && mDirection < 0f) enabled = false;
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        if (!enabled) mLastRealTime = Time.realtimeSinceStartup;
        enabled = true;
        Update();
    }

    public void Reset()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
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
