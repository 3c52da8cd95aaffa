/*
 * Holds one player's progress and saves it to PlayerPrefs as JSON, AES-encrypted with a key taken
 * from the device identifier. Save converts the object with ToDictionary, serializes and encrypts
 * it, and sets the "new" flag. Load reverses this with SetDictionary and decrypts only when that
 * flag is set. The constructor builds defaults that SetDictionary then overwrites field by field,
 * so the array lengths set there limit what can load. GetUnusedStar works out the stars left after
 * hero and tech upgrade costs.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System;

[System.Serializable]
public class GameData
{
    public static MapData completedMap;
    public static int HERO_COUNT = 6;
    public static int LEVEL_UNLOCK_2 = 2;
    public static int LEVEL_UNLOCK_3 = 5;
    public static int MAP_COUNT = 15;
    /// <summary>
    /// Evaluated once at type initialisation, giving 5 * 15 = 75; later changes to MAP_COUNT do not
    /// update it.
    /// </summary>
    public static int STAR_MAX = 5 * MAP_COUNT;
    public static int HERO_STAR = 0;
    public static int TECH_COUNT = 8;
    public static int TECH_LEVEL_MAX = 5;
    public static GameData [] data;

    public int difficult = MapSelect.NORMAL;

    public int star;

    public int mode;

    public AchievementData achievement;

    public EncyclopediaData encyclopedia;

    public bool [] enabledHeroes;
    
    public bool enabledHero = true;

    public int hero = 1;

    public MapData[] maps;

    public int[] upgrades;

    public string[] skills = new string[5];

    public GameData ()
    {
        // There are 50 slots, but only the first MAP_COUNT get a MapData; the rest stay null and
        // are saved as null. Only map 0 starts unlocked.
        maps = new MapData[50];
        for (int i = 0; i < MAP_COUNT; i++)
        {
            maps[i] = new MapData ();
            maps [i].id = i;
        }

        maps [0].enabled = true;

        enabledHeroes = new bool[HERO_COUNT];
        // Only the first hero is unlocked by default.
        enabledHeroes [0] = true;

        upgrades = new int[TECH_COUNT];

        achievement = new AchievementData ();
        encyclopedia = new EncyclopediaData ();

        skills [0] = "ShockTroop";
        skills [1] = "Bombard";
    }

    public static void Save (GameData gameData)
    {
        Dictionary <string, object> gameDataDict = gameData.ToDictionary ();
        string text = MiniJSON.Json.Serialize (gameDataDict);
        
        string encryptText = Encrypt (text);
        PlayerPrefs.SetString ("data", encryptText);
        // Marks the stored text as encrypted so Load knows to decrypt it.
        PlayerPrefs.SetInt("new", 1);
    }

    public static GameData Load ()
    {
        string text = PlayerPrefs.GetString ("data", null);
        GameData gameData = new GameData ();

        if (!string.IsNullOrEmpty (text))
        {
            // A flag of 0 means the stored text was not written by Save, so it is parsed as plain
            // JSON.
            int _new = PlayerPrefs.GetInt("new", 0);
            if (_new > 0)
            {
                text = Decrypt (text);
            }
            Dictionary <string, object> gameDataDict = MiniJSON.Json.Deserialize (text) as Dictionary <string, object>;
            gameData.SetDictionary (gameDataDict);

            if (_new == 0)
            {
                // For such data, heroes 4 to 6 are locked again and skill slots 2 and 3 are
                // cleared after loading.
                gameData.enabledHeroes[3] = false;
                gameData.enabledHeroes[4] = false;
                gameData.enabledHeroes[5] = false;
                gameData.skills[2] = null;
                gameData.skills[3] = null;
            }
        }
        
        return gameData;
    }

    #region Encrypt

    public static string Encrypt (string toEncrypt)
    {
        // The key is the first 32 characters of the device identifier, which gives a 32-byte
        // AES-256 key when those characters are ASCII. A null or shorter identifier falls back to
        // a fixed string. Data saved under one identifier decrypts only with the same one.
        string uniqueid = SystemInfo.deviceUniqueIdentifier;
        if (uniqueid == null || uniqueid.Length < 32) {
            uniqueid = "REPLACE_WITH_32_CHARACTER_KEY_00";
        }
        string uniqueKey = uniqueid.Substring(0, 32);
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes (uniqueKey);
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes (toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged ();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor ();
        byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);

        // The output is Base64 so it can be stored as a PlayerPrefs string.
        return Convert.ToBase64String (resultArray, 0, resultArray.Length);
    }

    /// <summary>
    /// The key's UTF-8 bytes must be 16, 24 or 32 long, as Rijndael keys require.
    /// </summary>
    public static string Decrypt (string toDecrypt, string key)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes (key);
        byte[] toEncryptArray = Convert.FromBase64String (toDecrypt);
        RijndaelManaged rDel = new RijndaelManaged ();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor ();
        byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);
        return UTF8Encoding.UTF8.GetString (resultArray);
    }

    public static string Decrypt(string toDecrypt)
    {
        // Must derive the key exactly as Encrypt does, or saved data will not decrypt.
        string uniqueid = SystemInfo.deviceUniqueIdentifier;
        if (uniqueid == null || uniqueid.Length < 32) {
            uniqueid = "REPLACE_WITH_32_CHARACTER_KEY_00";
        }
        string uniqueKey = uniqueid.Substring (0, 32);
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes (uniqueKey);
        byte[] toEncryptArray = Convert.FromBase64String (toDecrypt);
        RijndaelManaged rDel = new RijndaelManaged ();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor ();
        byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);
        return UTF8Encoding.UTF8.GetString (resultArray);
    }

    #endregion

    /// <summary>
    /// Mirrors SetDictionary key for key; arrays become lists so that MiniJSON writes them as JSON
    /// arrays.
    /// </summary>
    public Dictionary <string, object> ToDictionary ()
    {
        Dictionary <string, object> gameData = new Dictionary<string, object> ();
        gameData ["difficult"] = this.difficult;
        gameData ["star"] = this.star;
        gameData ["mode"] = this.mode;

        gameData ["achievement"] = this.achievement.ToDictionary ();
        gameData ["encyclopedia"] = this.encyclopedia.ToDictionary ();

        gameData ["enabledHeroes"] = new List <bool> (this.enabledHeroes);
        gameData ["enabledHero"] = this.enabledHero;
        gameData ["hero"] = this.hero;

        List<object> maps = new List <object> ();
        for (int i = 0; i < this.maps.Length; i++)
        {
            if (this.maps [i] != null)
            {
                maps.Add (this.maps [i].ToDictionary ());
            }
            else
            {
                maps.Add(null);
            }
        }
        gameData ["maps"] = maps;
        gameData ["upgrades"] = new List <int> (this.upgrades);
        gameData ["skills"] = new List <string> (this.skills);
        return gameData;
    }

    public void SetDictionary (Dictionary <string, object> data)
    {
        // MiniJSON returns integers as long, so each number is unboxed as long before being
        // narrowed to int.
        this.difficult = (int)(long) data ["difficult"];
        this.star = (int)(long) data ["star"];
        this.mode = (int)(long)data ["mode"];
        this.achievement.SetDictionary (data ["achievement"] as Dictionary <string, object>);
        this.encyclopedia.SetDictionary (data ["encyclopedia"] as Dictionary <string, object>); 

        List<object> enabledHeroes = data ["enabledHeroes"] as List <object>;
        // Saved lists must be no longer than the arrays built by the constructor; shorter lists
        // leave the remaining defaults in place.
        for (int i = 0; i < enabledHeroes.Count; i++)
        {
            this.enabledHeroes [i] = (bool) enabledHeroes [i];
        }
        
        enabledHero = (bool)data ["enabledHero"];
        hero = (int)(long)data ["hero"];
        
        List<object> maps = data ["maps"] as List <object>;
        for (int i = 0; i < maps.Count; i++)
        {
            // Slots past MAP_COUNT stay null and are skipped. A null saved entry for a built slot
            // becomes a fresh map, unlocked when the previous map has stars; for example, map 3
            // opens if map 2 has a star of 1.
            if (this.maps [i] != null)
            {
                if (maps [i] != null)
                {
                    this.maps [i].SetDictionaty (maps [i] as Dictionary <string, object>);
                }
                else
                {
                    this.maps [i] = new MapData ();
                    this.maps [i].id = i;
                    if (i > 0 && this.maps [i - 1].star > 0)
                    {
                        this.maps [i].enabled = true;
                    }
                }
            }
        }

        List<object> upgrades = data ["upgrades"] as List <object>;
        for (int i = 0; i < upgrades.Count; i++)
        {
            this.upgrades [i] = (int)(long)upgrades[i];
        }

        List<object> skills = data ["skills"] as List <object>;
        for (int i = 0; i < skills.Count; i++)
        {
            this.skills [i] = (string)skills[i];
        }
    }
    
    /// <summary>
    /// Total stars are the saved stars plus the friend reward from SocialManager.
    /// </summary>
    public static int GetUnusedStar (int slot)
    {
        GameData data = MapSelect.gameData;
        int unusedStars = 0;

        int starearned = (data.star + SocialManager.instance.m_iRewardFriendStar);
        // Zero stars returns 0 early. Otherwise the result is not clamped and goes negative if
        // costs exceed stars.
        if(starearned == 0)
        {
            return 0;
        }
        
        if (data.enabledHero)
        {
            starearned -= HERO_STAR;
        }
        
        for (int i = 0; i < TECH_COUNT; i++)
        {
            string towerType = UnitConfig.TECH_TREES [i];
            // Each bought level j costs GetUpgradeStar(type, j - 1). With upgrades[i] = 2, the
            // costs of levels 0 and 1 are both subtracted.
            for (int j = 1; j <= data.upgrades[i]; j++)
            {                
                int starCost = UnitConfig.GetUpgradeStar(towerType, j - 1);
                starearned -= starCost;
            }
        }

        unusedStars = starearned;
        return unusedStars;
    }

    public static string GetDataPath (int index)
    {
        // For example, index 2 gives "<persistentDataPath>/krc2.data".
        return Application.persistentDataPath + "/krc" + index + ".data";
    }

    /// <summary>
    /// Gives the same count as the static version, but from this object's stars alone, without the
    /// friend reward.
    /// </summary>
    public int GetUnusedStar ()
    {
        int unusedStars = 0;

        int star = this.star;
        if (star == 0)
        {
            return 0;
        }

        if (enabledHero)
        {
            star -= HERO_STAR;
        }

        for (int i = 0; i < TECH_COUNT; i++)
        {
            string towerType = UnitConfig.TECH_TREES [i];
            for (int j = 1; j <= upgrades[i]; j++)
            {                
                int starCost = UnitConfig.GetUpgradeStar(towerType, j - 1);
                star -= starCost;
            }
        }
        
        unusedStars = star;
        
        return unusedStars;
    }
}
