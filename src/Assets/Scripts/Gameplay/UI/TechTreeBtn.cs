using UnityEngine;

/// <summary>
/// Inspector-set data for a tech tree button; it has no behaviour of its own.
/// </summary>
public class TechTreeBtn : MonoBehaviour
{
	public int star;
	public int level;
	public string techName;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
