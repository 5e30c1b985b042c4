/*
 * Stores a download's url, callbacks and status fields, and forwards every method to the
 * ResourceManager singleton. Abort and Progress pass the handle itself, while the Retain methods
 * and Release pass only url. The url must therefore be set before those calls, and any handle with
 * the same url reaches the same entry.
 */
using RaldaDor;
using P.Tools;

using System;
using UnityEngine;
using UnityEngine.Networking;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// WWW资源请求句柄
/// </summary>
public class WWWRequestHandle
{
    //@ 该资源的url
    public string url = null;

    //@ 资源下载完成后的回调
    public ResManagerEventDelegate completeCallback = null;

    //@ 资源下载出错的回调
    public ResManagerEventDelegate errorCallback = null;

    //@ 该资源是否已经下载完成
    public bool IsDone = false;

    //@ 下载过程中出鲜的错误
    public string error = null;

    //@ 资源文件对应版本
    public int version;

    //@ 下载到本地的线程控制
    public ThreadPriority priority = ThreadPriority.Normal;

    /// <summary>
    /// 停止下载
    /// </summary>
    public void Abort()
    {
        Singleton<ResourceManager>.Instance.Abort(this);
    }

    /// <summary>
    /// 保持部分资源应用，被保持的缓存将不会被释放
    /// </summary>
    /// <returns></returns>
    public byte[] RetainAsBytes()
    {
        return Singleton<ResourceManager>.Instance.RetainAsBytes(url);
    }

    /// <summary>
    /// 保持部分资源应用，被保持的缓存将不会被释放
    /// </summary>
    /// <returns></returns>
    public AssetBundle RetainAsAssetBundle()
    {
        return Singleton<ResourceManager>.Instance.RetainAsAssetBundle(url);
    }

    /// <summary>
    /// 保持部分资源应用，被保持的缓存将不会被释放
    /// </summary>
    /// <returns></returns>
    public string RetainAsText()
    {
        return Singleton<ResourceManager>.Instance.RetainAsText(url);
    }

    /// <summary>
    /// 保持部分资源应用，被保持的缓存将不会被释放
    /// </summary>
    /// <returns></returns>
    public Texture2D RetainAsTexture()
    {
        return Singleton<ResourceManager>.Instance.RetainAsTexture(url);
    }

    /// <summary>
    /// 保持部分资源应用，被保持的缓存将不会被释放
    /// </summary>
    /// <returns></returns>
    public AudioClip RetainAsAudioClip()
    {
        return Singleton<ResourceManager>.Instance.RetainAsAudioClip(url);
    }

    /// <summary>
    /// 进度
    /// </summary>
    public float Progress
    {
        get
        {
            // Read from the manager on each access; nothing is stored on the handle.
            return Singleton<ResourceManager>.Instance.QueryProgress(this);
        }
    }

    public void Release()
    {
        // Keyed by url, like the Retain methods, so it addresses the url's cached entry rather
        // than this handle object.
        Singleton<ResourceManager>.Instance.Release(url);
    }

}
