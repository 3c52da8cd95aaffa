/*
 * Holds a level's starting settings. Awake snapshots the building levels in the order barrack,
 * ranged, artillery, energy, which differs from the field order; field edits made later never
 * reach that array.
 */
using UnityEngine;

public class LevelConfig : MonoBehaviour
{
    public int heart = 20;
    public int gold = 300;
    public int barrack = 1;
    public int ranged = 1;
    public int energy = 1;
    public int artillery = 1;
    public int hero = 0;

    private int[] upgradeLevels;

	// Use this for initialization
	void Start ()
    {
	}
	void Awake()
    {
        upgradeLevels = new int[] { barrack, ranged , artillery , energy };
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    public int[] GetUpgradeLevels()
    {
        return upgradeLevels;
    }
}
