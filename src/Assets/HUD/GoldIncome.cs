using UnityEngine;

public class GoldIncome : MonoBehaviour
{
	public UILabel label;
	// Use this for initialization
	void Start ()
	{
		// The popup drifts upward and removes itself one second after it appears.
		Destroy (this.gameObject, 1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		this.transform.position += new Vector3 (0, 0.2f * Time.deltaTime, 0);
	}

	public void SetGold (int gold)
	{
		this.label.text = "" + gold;
	}
}
