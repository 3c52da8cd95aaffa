using UnityEngine;

/// <summary>
/// Holds one spawn group of a wave: when it starts, which lane it uses, which unit it spawns and
/// how many.
/// </summary>
public class GroupConfig : MonoBehaviour
{
    //从第几秒开始出现这个group
    public int startTime;
    //哪个lanes
    public int laneId;

    /// <summary>
    /// IncommingBoard uses this as the key when summing counts, so groups on one lane with the same
    /// name are merged.
    /// </summary>
    public string unitName = "unitName";

    //下一共有多个人
    public int unitCount;

    //两只怪兽之间的延迟间隔
    public float delay = 0.5f;

    /// <summary>
    /// WaveConfig.GetLastGroup skips groups with this set.
    /// </summary>
    public bool stoped;

    /// <summary>
    /// Set only through SetStarted; nothing here clears it.
    /// </summary>
    private bool started;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetStarted()
    {
        started = true;
    }

    public bool IsStarted()
    {
        return started;
    }
}
