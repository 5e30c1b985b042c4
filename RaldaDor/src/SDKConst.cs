/*
 * String keys used as event identifiers for analytics, one per tracked moment such as opening the
 * app, starting a level or buying a unit. They are const, so their values are compiled into every
 * caller, and a changed value takes effect only when the callers are rebuilt.
 */
using RaldaDor;
public class SDKConst
{
    // 友盟统计
    public const string UM_PAGE = "page";           //加载
    public const string UM_OPEN = "open";           //打开app时间
    public const string UM_LEVELUP = "levelup";       // 开启关卡
    public const string UM_KNIFEUNLOCK = "knifeunlock";   // 解锁小刀
    public const string UM_CHARUNLOCK = "charunlock";    // 解锁枪兵
    public const string UM_MAIN = "main";         //主界面加载
    public const string UM_BUTTON = "button";       //点击按钮
    public const string UM_CHARSKIN = "charskin";
    public const string UM_KNIFESKIN = "knifeskin";   // 皮肤
    public const string UM_SKIN = "skin";
    public const string UM_KNIFECLICK = "knifeclick";    // 刀兵点击
    public const string UM_CHARCLICK = "charclick";     // 枪兵点击
    public const string UM_KNIFEBUY = "knifebuy";      // 刀兵购买
    public const string UM_CHARBUY = "charbuy";       // 枪兵购买
    public const string UM_END = "end";              // 开启战斗
    public const string UM_LEVELKILL = "levelkill";     // 杀僵尸数
    public const string UM_LEVELRANK = "levelrank";     // 通关结果
}
