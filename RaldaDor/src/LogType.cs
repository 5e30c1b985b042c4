/// <summary>
/// Named integer categories numbered 0 to 12 in order; as static readonly rather than const, they
/// are read at run time and cannot serve as switch case labels.
/// </summary>
public class LogType
{

    public static readonly int Default = 0;
    public static readonly int UI = 1;
    public static readonly int Net = 2;
    public static readonly int Skill = 3;
    public static readonly int Sync = 4;
    public static readonly int Battle = 5;
    public static readonly int Res = 6;
    public static readonly int Pay = 7;
    public static readonly int AutoTest = 8;
    public static readonly int GameObjectCreate = 9;
    public static readonly int Update = 10;
    public static readonly int Match = 11;
    public static readonly int AI = 12;
}
