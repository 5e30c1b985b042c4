using UnityEngine;
/// <summary>
/// 玩家的运行时数据
/// </summary>
public class RuntimePlayerInfo
{
    /// <summary>
    /// 双倍奖励等级
    /// </summary>
    public int Goldx2Level = 1;

    /// <summary>
    /// 双倍奖励的持续时间（单位：秒）
    /// </summary>
    public float Goldx2Timer;

    /// <summary>
    /// 自动点击的持续时间（单位：秒）
    /// </summary>
    public float AutoClickTimer;

    /// <summary>
    /// Counts both timers down each frame; a timer may end slightly below zero, which still reads
    /// as inactive.
    /// </summary>
    public void Update()
    {
        if (Goldx2Timer > 0)
        {
            Goldx2Timer -= Time.deltaTime;
        }

        if (AutoClickTimer > 0)
        {
            AutoClickTimer -= Time.deltaTime;
        }
    }
}
