/*
 * A serializable manifest of a resource build: version, build time, plain resources and per-key
 * multi-language lists.
 */
using System.Collections.Generic;

[System.Serializable]
public class ResourcesInfo
{
    public string Version;

    public string BuildTime;

    public List<string> ResList;//存储所有无需多语言的资源列表

    public Dictionary<string,List<string>> MultiLanguageResMap;//存储多语言的资源列表

    /// <summary>
    /// ResList is copied into a new list, but each multi-language list is added by reference, so
    /// edits to those inner lists show in both copies. A null ResList or MultiLanguageResMap makes
    /// this throw.
    /// </summary>
    public ResourcesInfo Clone()
    {
        ResourcesInfo newTempInfo = new ResourcesInfo();
        newTempInfo.Version = Version;
        newTempInfo.BuildTime = BuildTime;

        newTempInfo.ResList = new List<string>();
        for (int i = 0; i < ResList.Count; i++)
        {
            newTempInfo.ResList.Add(ResList[i]);
        }
        newTempInfo.MultiLanguageResMap = new Dictionary<string, List<string>>();
        foreach (var resItem in MultiLanguageResMap)
        {
            newTempInfo.MultiLanguageResMap.Add(resItem.Key,resItem.Value);
        }


        return newTempInfo;
    }
}
