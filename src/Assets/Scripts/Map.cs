/*
 * Stores a level's enemy paths and building slot positions in fixed-size arrays and answers
 * spatial queries against the paths. SetPath and SetSlot ignore indices past the count given to
 * the constructor. Every path must be set before any query runs, since each query reads every path
 * or a random one.
 */
using UnityEngine;

//表示一个关卡地图
public class Map
{
    //多条路
    private int pathCount;
    private MapPath[] paths;
    
    //这张地图上可以建造的建筑的位置
    private int slotCount;
    private Vector3[] slots;

    public Map(int pathCount, int slotCount)
    {
        this.pathCount = pathCount;
        paths = new MapPath[this.pathCount];
        
        this.slotCount = slotCount;
        slots = new Vector3[this.slotCount];
    }

    public void SetPath(MapPath path, int index)
    {
        if (pathCount <= index)
        {
            return;
        }
        paths[index] = path;
        path.SetId(index);
    }

    //获取路径中距离当前点最近的点
    public Vector3 GetClosestPointInPath(Vector3 position)
    {
        Vector3 retVal = Vector3.zero;
        int count = paths.Length;
        // -1 marks that no path has been measured yet; with no paths at all, the result stays
        // Vector3.zero.
        float dis = -1;

        for (int i = 0; i < count; ++i)
        {
            Vector3 v = Ulti.GetClosestPoint(position, paths[i].points);
            float d = Vector3.Distance(v, position);
            if (dis < 0 || dis > d)
            {
                dis = d;
                retVal = v;
            }
        }

        return retVal;
    }

    /// <summary>
    /// 判断一个point是否在路径上
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public bool IsPointInPaths(Vector3 point)
    {
        //遍历所有路径
        for(int i = 0; i < paths.Length; ++i)
        {
            MapPath p = paths[i];
            Vector3 v = Ulti.GetClosestPoint(point, p.points);
            float dis = Vector3.Distance(point, v);
            // A point counts as on a path when it lies within that path's radian of the closest
            // point found.
            if (dis <= p.radian)
            {
                return true;
            }
        }
        return false;
    }

    public Vector3 GetRandomPointInMap()
    {
        MapPath p =  paths[Random.Range(0, pathCount)];
        // Integer Random.Range excludes its upper bound, so index runs from 0 to Length-2 and
        // index+1 stays valid; each path needs at least two points.
        int index = Random.Range(0, p.points.Length - 1);
        Vector3 retVal = Vector3.Lerp(p.points[index], p.points[index+1], Random.value);
        // The offset on x and z is an integer from -3 to 2.
        return retVal + new Vector3(Random.Range(-3, 3), 0, Random.Range(-3, 3));
    }

    public MapPath GetPath(int index)
    {
        return paths[index];
    }

    public MapPath[] GetPaths()
    {
        return paths;
    }

    public void SetSlot(Vector3 slot, int index)
    {
        if (slotCount <= index)
        {
            return;
        }
        slots[index] = slot;
    }

    public int GetPathCount()
    {
        return pathCount;
    }

    public int GetSlotCount()
    {
        return slotCount;
    }
}
