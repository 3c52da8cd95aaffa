using UnityEngine;

/// <summary>
/// 关卡地图选择界面中的传送门
/// </summary>
public class Lane : MonoBehaviour
{
    //拖拽赋值
    public int id;
    /// <summary>
    /// Set in the inspector; nothing in this class reads or changes these.
    /// </summary>
    public bool portal;
    public int portalHealth;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
