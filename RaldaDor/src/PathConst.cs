/*
 * Project-relative source folders, plus full-path variants built from Application.dataPath on each
 * read.
 */
using System;
using RaldaDor;
using UnityEngine;

public class PathConst
{
    public static readonly string VIEW_PATH = "Assets/SourceRes/View";
    public static readonly string TEXTURE_PATH = "Assets/SourceRes/{0}/Texture";
    public static readonly string ATLAS_PATH = "Assets/SourceRes/Atlas";

    public static string VIEW_FULL_PATH { get { return GetFullPath(VIEW_PATH); } }
    public static string TEXTURE_FULL_PATH { get { return GetFullPath(TEXTURE_PATH); } }
    public static string ATLAS_FULL_PATH { get { return GetFullPath(ATLAS_PATH); } }

    /// <summary>
    /// Removes "Assets" from dataPath and appends path: a dataPath of "/proj/Assets" turns
    /// VIEW_PATH into "/proj/Assets/SourceRes/View". TEXTURE_FULL_PATH keeps its {0} placeholder
    /// for the caller to format.
    /// </summary>
    static string GetFullPath(string path)
    {
        return Application.dataPath.Replace("Assets", "") + path;
    }
}
