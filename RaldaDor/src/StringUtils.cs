/*
 * Static holder for shared string constants; currently it defines one.
 */
using UnityEngine;

public class StringUtils
{
    /// <summary>第一次启动游戏</summary>
    public const string STR_APPINSTALLED = "first_install";

   
}
