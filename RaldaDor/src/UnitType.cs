/// <summary>
/// 基础部件分类编号
/// </summary>
public class UnitType
{
    /// <summary>
    /// 屋顶：保护层
    /// </summary>
    public const int ROOF_BF = 11;
    /// <summary>
    /// 屋顶：吊筒瓦
    /// </summary>
    public const int ROOF_DTC = 12;
    /// <summary>
    /// 屋顶：封山脊梁
    /// </summary>
    public const int ROOF_FSCL = 13;
    /// <summary>
    /// 屋顶：角桥
    /// </summary>
    public const int ROOF_JQ = 14;
    /// <summary>
    /// 屋顶：角桥柏
    /// </summary>
    public const int ROOF_JQB = 15;
    /// <summary>
    /// 屋顶：筒瓦楞
    /// </summary>
    public const int ROOF_TCZ = 16;
    /// <summary>
    /// 墙体：保护层
    /// </summary>
    public const int WALL_BF = 21;
    /// <summary>
    /// 墙体：吊筒瓦
    /// </summary>
    public const int WALL_DTC = 22;
    /// <summary>
    /// 墙体：封山脊梁
    /// </summary>
    public const int WALL_FSCL = 23;
    /// <summary>
    /// 墙体：角桥柏
    /// </summary>
    public const int WALL_JQB = 24;
    /// <summary>
    /// 墙体：角月
    /// </summary>
    public const int WALL_JY = 25;
    /// <summary>
    /// 墙体：青瓦
    /// </summary>
    public const int WALL_QB = 26;
    /// <summary>
    /// 墙体：抓狗戟
    /// </summary>
    public const int WALL_ZKJ = 27;
    /// <summary>
    /// 窗 : 次间窗
    /// </summary>
    public const int WINDOW_CBK = 31;
    /// <summary>
    /// 窗 : 次间裂
    /// </summary>
    public const int WINDOW_CBL = 32;
    /// <summary>
    /// 门 : 矮子门
    /// </summary>
    public const int DOOR_AZM = 41;
    /// <summary>
    /// 门：门框
    /// </summary>
    public const int DOOR_MK = 42;
    /// <summary>
    /// 装饰物体
    /// </summary>
    public const int DECORATE = 51;

}
