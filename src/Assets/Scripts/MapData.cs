/*
 * Stores one map's unlock state and results, and converts them to and from the dictionary form
 * that GameData saves through MiniJSON.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class MapData
{
    public int id;
    
    public bool enabled;

    public int star;

    public int heroic;

    public int iron;

    public int campaign;

    public MapData ()
    {
    }

    /// <summary>
    /// Gives the same six fields as JSON text.
    /// </summary>
    public override String ToString ()
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict ["id"] = id;
        dict ["enabled"] = enabled;
        dict ["star"] = star;
        dict ["heroic"] = heroic;
        dict ["iron"] = iron;
        dict ["campaign"] = campaign;

        return MiniJSON.Json.Serialize (dict);
    }

    public object ToDictionary ()
    {
        Dictionary<string, object> dict = new Dictionary <string, object> ();

        dict ["id"] = id;
        dict ["enabled"] = enabled;
        dict ["star"] = star;
        dict ["heroic"] = heroic;
        dict ["iron"] = iron;
        dict ["campaign"] = campaign;

        return dict;
    }

    public void SetDictionaty (object obj)
    {
        // All six keys must be present. Numbers are unboxed as long, the type MiniJSON gives
        // integers.
        Dictionary <string, object> data = obj as Dictionary<string, object>;

        id = (int)(long)data ["id"];
        enabled = (bool) data ["enabled"];
        star = (int)(long)data ["star"];
        heroic = (int)(long)data ["heroic"];
        iron = (int)(long)data ["iron"];
        campaign = (int)(long)data ["campaign"];
    }
}
