/*
 * Plain data holders. BMSNode carries a code, a message and a nested string-keyed data map; each
 * Cfg class holds one configuration row, such as a localization key with CHS, CHT and EN texts,
 * chapter paths, chapter unlock data or a unit mapping.
 */
using System.Collections.Generic;

public class BMSNode
{
    public int code;
    public string msg;
    public Dictionary<string, Dictionary<string, object>> data;
}

public class LocalizationCfg
{
    public string Key;
    public string CHS;
    public string CHT;
    public string EN;
}

public class ChapterCfg
{
    public int ID;
    public string Name;
    public string ResNo;
    public string FloorPath;
    public string LightPath;
    public string SkyPath;
};

public class ChapterInfoCfg
{
    public int No;
    public int UnitType;
    public float Coefficient_A;
    public float Coefficient_B;
    public float Coefficient_C;
    public List<int> UnlockUnits;
    public List<int> Condition1;
    public List<int> Condition2;
};


public class UnitMappingCfg
{
    public int ID;
    public string Name;
    public string CN;
    public int FitUpMode;
}
