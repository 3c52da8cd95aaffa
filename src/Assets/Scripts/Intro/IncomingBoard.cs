/*
 * Shows one lane's enemy roster for a wave. SetWaveConfig sums unitCount per unitName over the
 * wave's groups on that lane, then writes one line per unit type with its display name and count,
 * and titles the board with the one-based wave number. Clicks are forwarded to the GameManager,
 * and the close button only deactivates the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class IncommingBoard : MonoBehaviour
{
    public GameManager gameManager;
    public UILabel infoLabel;
    public UILabel title;

    public int laneId;

    private Dictionary<string, int> units = new Dictionary<string, int>();
    
    void Start ()
    {
	    
    }
	
	void Update ()
    {
	
	}
	
	public void SetWaveConfig(WaveConfig waveConfig, int lane)
    {
        units.Clear();
        this.laneId = lane;
        //计算总的怪兽数量
        for (int i = 0; i < waveConfig.GetGroupCount(); ++i)
        {
            GroupConfig group = waveConfig.GetGroup(i);
            if (group.laneId == lane)
            {
                if (!units.ContainsKey(group.unitName))
                {
                    units.Add(group.unitName, group.unitCount);
                }
                else
                {
                    // Repeated unit names add up: two groups of the same unit with counts 3 and 4
                    // produce a single line ending in X 7.
                    units[group.unitName] = units[group.unitName] + group.unitCount;
                }

            }
        }
		
		string info = string.Empty;
		string[] keys = new string[units.Count];
		units.Keys.CopyTo(keys, 0);
		foreach(string name in keys)
		{
			int count = units[name];
			Dictionary<string, object> unitDisplay = UnitConfig.GetUnitDisplay(name);
            string sCount = "???";
            // In IRON mode the counts stay hidden as ???.
            if (MapSelect.mode != MapSelect.IRON)
            {
                sCount = string.Empty + count;
            }
            info += (string)unitDisplay["name"] + " X " + sCount + "\n";
		}
		infoLabel.text = info;
        title.text = "WAVE " + (waveConfig.GetIndex() + 1);
    }
    public void OnMouseDown()
    {
        gameManager.OnIncommingBoardClick();
    }

    public void OnCloseButtonClick()
    {
        gameObject.SetActive(false);
    }
}
