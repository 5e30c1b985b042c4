using UnityEngine;
using RaldaDor;

/// <summary>
/// 摄像机类型
/// 目前主要使用2D和3D
/// </summary>
public enum ECameraType
{
    e2D,
    e3D,
    eScene,
}
