/*
 * Holds game-wide configuration. It keeps a server-supplied JSON settings block chosen by app
 * version, JSON config arrays read from Resources under Cfg/, number formatting with suffix units,
 * and per-unit-type cost and profit formulas. SetBMS must run before GetBMSConfig can return
 * anything other than the caller's defaults. Lookup tables such as localization are built on their
 * first access and then cached on the singleton for later calls.
 */
using System;
using System.Collections.Generic;
using PSDK;
using ICSharpCode.SharpZipLib.GZip;
using RaldaDor;
using DG.Tweening;
using static LitJson.JsonMapper;
using P.Tools;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
			
public partial class DataConfig : Singleton<DataConfig>
{
    public Dictionary<string, object> CurBMSData { get; private set; }

    /// <summary>
    /// Parses the JSON into a BMSNode and picks the block for the given version, or for "Default"
    /// if that version has no block. If parsing yields no data, or neither key exists, CurBMSData
    /// keeps whatever it held before.
    /// </summary>
    public void SetBMS(string downloadText, string version = "")
    {
        BMSNode node = ToObject<BMSNode>(downloadText);
        if (null != node && null != node.data)
        {
            // A blank or whitespace-only version means the running app's version, read from the
            // SDK config.
            if (string.IsNullOrEmpty(version) ||
                string.IsNullOrWhiteSpace(version))
            {
                version = SDKManager.Instance.GetConfig(ConfigType.AppVersion);
            }

            if (node.data.ContainsKey(version))
            {
                CurBMSData = node.data[version];
            }
            else
            {
                if (node.data.ContainsKey("Default"))
                {
                    CurBMSData = node.data["Default"];
                }
            }
        }
    }

    /// <summary>
    /// Starts from default(T), replaces it with defaultVal when one is given, then with the stored
    /// value when the key exists. Both are plain casts, so a stored object whose runtime type is
    /// not T throws InvalidCastException instead of falling back to the default.
    /// </summary>
    public T GetBMSConfig<T>(string key, object defaultVal = null)
    {
        T result = default;
        if (null != defaultVal)
        {
            result = (T)defaultVal;
        }

        if (null != CurBMSData && CurBMSData.ContainsKey(key))
        {
            result = (T)CurBMSData[key];
        }

        return result;
    }

    /// <summary>
    /// Equals is called on the looked-up value, so for reference types the key must exist or a
    /// non-null defaultVal must be passed.
    /// </summary>
    public bool BMSEquals<T>(string key, T val, object defaultVal = null)
    {
        T myVal = GetBMSConfig<T>(key, defaultVal);
        return myVal.Equals(val);
    }

    /// <summary>
    /// Loads Resources/Cfg/&lt;fileName&gt; as a TextAsset and deserializes it as a JSON array. A
    /// missing asset returns null, which is why every table loader below checks arr != null in its
    /// loop condition.
    /// </summary>
    public static T[] LoadCfg<T>(string fileName)
    {
        TextAsset text = Resources.Load<TextAsset>(string.Format("Cfg/{0}", fileName));


        if (null == text)
        {
            return default;
        }

        return ToObject<T[]>(text.text);
    }

    /// <summary>
    /// Suffix table handed to GameUtils.ConverNumber; index 0 is the empty suffix for small values.
    /// </summary>
    private readonly string[] CurrencyUnits = new string[]
        {"", "k", "m", "b", "t", "aa", "bb", "cc", "dd", "ee", "ff", "gg", "hh", "ii", "jj", "kk"};

    private readonly string[] CurrencyUnits_CN = new string[] {"", "万", "亿", "兆", "京", "垓", "姊"};

    /// <summary>
    /// A negative bit skips formatting and returns the raw decimal text. Otherwise max =
    /// 10^(bit-1): bit 3 gives 100, and bit 0 or 1 gives 1 because the loop never runs.
    /// </summary>
    public string ConvertNumber(decimal val, int bit = 3)
    {
        if (bit < 0)
        {
            return val.ToString();
        }

        int max = 1;
        for (int i = 0; i < bit - 1; i++)
        {
            max *= 10;
        }

        return GameUtils.ConverNumber(val, CurrencyUnits, max, 3);
    }
    
    public string GetCopyrightOwner()
    {
        return "示例游戏工作室";
    }

    public string GetCopyrightNo()
    {
        return "2020SR0367919";
    }

    /// <summary>
    /// Roofs grow by 20 per count from 100 (cnt 1 → 100, cnt 5 → 180). Walls, windows, doors and
    /// decorations use (cnt+1) multiples, so cnt 0 already costs one step (a wall at cnt 0 → 600).
    /// Any other type uses 200 + (cnt-1)*1000.
    /// </summary>
    public decimal GetUnitCost(int unitType, int cnt)
    {
        switch (unitType)
        {
            case UnitType.ROOF_BF:
            case UnitType.ROOF_DTC:
            case UnitType.ROOF_FSCL:
            case UnitType.ROOF_JQ:
            case UnitType.ROOF_JQB:
            case UnitType.ROOF_TCZ:
                return 100 + (cnt - 1) * 20;
            case UnitType.WALL_BF:
            case UnitType.WALL_DTC:
            case UnitType.WALL_FSCL:
            case UnitType.WALL_JQB:
            case UnitType.WALL_JY:
            case UnitType.WALL_QB:
            case UnitType.WALL_ZKJ:
                return (cnt + 1) * 600;
            case UnitType.WINDOW_CBK:
            case UnitType.WINDOW_CBL:
                return (cnt + 1) * 78000;
            case UnitType.DOOR_AZM:
            case UnitType.DOOR_MK:
                return (cnt + 1) * 78000;
            case UnitType.DECORATE:
                return (cnt + 1) * 900;
        }

        return 200 + (cnt - 1) * 1000;
    }

    /// <summary>
    /// Counts of zero or less earn nothing. Multiplying by decimal.One first makes the division
    /// decimal, so fractions survive: a decoration at cnt 2 gives 900/120 = 7.5. Roof profit is
    /// roof cost / 20 (cnt 2 → 120/20 = 6). The wall, window, door and decoration formulas use
    /// cnt-1, so cnt 1 yields 0 for them.
    /// </summary>
    public decimal GetUnitProfit(int unitType, int cnt)
    {
        if (cnt <= 0)
        {
            return decimal.Zero;
        }

        switch (unitType)
        {
            case UnitType.ROOF_BF:
            case UnitType.ROOF_DTC:
            case UnitType.ROOF_FSCL:
            case UnitType.ROOF_JQ:
            case UnitType.ROOF_JQB:
            case UnitType.ROOF_TCZ:
                return decimal.One * (100 + (cnt - 1) * 20) / 20;
            case UnitType.WALL_BF:
            case UnitType.WALL_DTC:
            case UnitType.WALL_FSCL:
            case UnitType.WALL_JQB:
            case UnitType.WALL_JY:
            case UnitType.WALL_QB:
            case UnitType.WALL_ZKJ:
                return decimal.One * (cnt - 1) * 600 / 120;
            case UnitType.WINDOW_CBK:
            case UnitType.WINDOW_CBL:
                return decimal.One * (cnt - 1) * 7800 / 120;
            case UnitType.DOOR_AZM:
            case UnitType.DOOR_MK:
                return decimal.One * (cnt - 1) * 7800 / 120;
            case UnitType.DECORATE:
                return decimal.One * (cnt - 1) * 900 / 120;
        }

        return 60 + (cnt - 1) * 200;
    }

    
}


public partial class DataConfig
{
    Dictionary<string, LocalizationCfg> mLocalizationCfgMap;

    /// <summary>
    /// Built on first access, keyed by each entry's Key. A missing file leaves an empty map that is
    /// cached and never reloaded. A duplicate Key makes Add throw out of the getter after the field
    /// is already set, so later reads see the partly filled map.
    /// </summary>
    public Dictionary<string, LocalizationCfg> LocalizationCfgMap
    {
        get
        {
            if (null == mLocalizationCfgMap)
            {
                mLocalizationCfgMap = new Dictionary<string, LocalizationCfg>();

                var arr = LoadCfg<LocalizationCfg>("Localization");
                for (int i = 0; 
                     arr != null &&
                     i < arr.Length; 
                     i++)
                {
                    mLocalizationCfgMap.Add(arr[i].Key, arr[i]);
                }
            }

            return mLocalizationCfgMap;
        }
    }

    /// <summary>
    /// Returns the CHS text, or the key itself when no entry exists, so callers always get a
    /// displayable string.
    /// </summary>
    public string GetLocalization(string key)
    {
        if (null != LocalizationCfgMap &&
            LocalizationCfgMap.ContainsKey(key))
        {
            return LocalizationCfgMap[key].CHS;
        }

        return key;
    }
}
