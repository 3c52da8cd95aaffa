/*
 * Holds one path's points in a fixed array; SetPoint ignores indices at or past size. radian, 10
 * by default, is the width that Map.IsPointInPaths tests against, and Map.SetPath assigns the id.
 */
using UnityEngine;

public class MapPath
{
    public Vector3[] points;
    
    //路径point的总数
    public int size;
    private int id;

    //路径半径
    public float radian = 10;
    public MapPath(int size)
    {
        this.size = size;
        points = new Vector3[size];
    }

    public static int MAX_PATH_SIZE = 20;

    public void SetPoint(Vector3 point, int index)
    {
        if (index >= size)
        {
            return;
        }
        points[index] = point;
    }

    public void SetId(int id)
    {
        this.id = id;
    }
}
