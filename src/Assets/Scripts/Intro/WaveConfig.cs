/*
 * Describes one wave: its gold, start and incoming times, progress flags and a list of groups.
 * SetGroupCount must be called before SetGroup, because it allocates the group array and replaces
 * any groups set earlier. GetGroupCount returns the stored count, which callers such as
 * IncommingBoard use as their loop bound.
 */
using UnityEngine;

public class WaveConfig : MonoBehaviour
{
    private int index;
    public int gold;
    public int startTime;
    protected float incommingTime;

    private int groupCount;
    public GroupConfig[] groupConfigs;

    private bool started;
    private bool finished;

	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void SetStarted()
    {
        started = true;
    }

    public bool IsStarted()
    {
        return started;
    }

    public void SetGroupCount(int groupCount)
    {
        this.groupCount = groupCount;
        groupConfigs = new GroupConfig[groupCount];
    }

    public void SetGroup(GroupConfig groupConfig, int index)
    {
        groupConfigs[index] = groupConfig;
    }

    public int GetGroupCount()
    {
        return groupCount;
    }

    public GroupConfig GetGroup(int index)
    {
        return groupConfigs[index];
    }

    public void SetIncommingTime(float incommingTime)
    {
        this.incommingTime = incommingTime;
    }

    public float GetIncommingTime()
    {
        return incommingTime;
    }

    public bool IsFinish()
    {
        return finished;
    }

    public bool SetFinish(bool finish)
    {
        // Returns the value that was just assigned.
        return finished = finish;
    }

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }
    public GroupConfig GetLastGroup()
    {
        // Scans from the end for the last group not marked stoped. With groups [g0, g1 stopped, g2
        // stopped] it returns g0; it returns null when every group is stopped or there are none.
        for (int i = groupCount - 1; i >= 0; --i)
        {
            if (!groupConfigs[i].stoped)
            {
                return groupConfigs[i];
            }
        }
        return null;
    }
}
