/*
 * Static helpers for an asset-bundle client. They cover platform folder names, path building over
 * four storage roots, byte-level file read, write and delete, directory walking and copying, MD5
 * and DES over byte arrays, keyed object persistence, manifest diffing and dotted version
 * comparison. Path building is the hub: GetFullPath joins a storage root, an optional relative
 * folder and a file name, and WriteFile, ReadFile, IsFileExist and DeleteFile all go through it.
 * WriteFile first calls GetPathIfNotExist to create the folder. The generic keyed layer stores
 * each object as key plus ".bytes" in the persistent root, on top of those byte-level calls. The
 * fixed DES IV is the only shared state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace P.Tools
{
    public class Utility
    {
        /// <summary>
        /// Persistent and Cache resolve to Unity's persistent-data and temporary-cache folders.
        /// StreamingAssets resolves to the archive URL from GetStreamingAssetsPath. Custom makes
        /// the caller's relative path the whole base.
        /// </summary>
        public enum StorageType
        {
            Persistent,
            Cache,
            Custom,
            StreamingAssets,
        }
        public const string AssetBundlesOutputPath = "AssetBundles";

        /// <summary>
        /// The same 8-byte initialisation vector is used by both DesEncrypt and DesDecrypt, so data
        /// only round-trips through these two methods when the key prefix also matches.
        /// </summary>
        private static byte[] IV = { 0x90, 0xAB, 0xCD, 0xEF, 0x12, 0x34, 0x56, 0x78 };

        public static string GetPlatformName()
        {
            // Maps the running player to its bundle folder name; the editor and any unlisted
            // platform give null.
            return GetPlatformForAssetBundles(Application.platform);
        }
        public static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Callers that build paths or URLs from this name must handle null for unlisted
                // platforms.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the last path segment without its extension; only '/' counts as a separator.
        /// Example: "a/b/c.txt" gives a last slash at 3 and a last dot at 5, so Substring(4, 1)
        /// returns "c".
        /// </summary>
        public static string GetFileName(string path)
        {
            var begindex = path.LastIndexOf('/');
            var endindex = path.LastIndexOf('.');
            // If there is no dot (index -1), or the last dot sits in a folder name before the last
            // slash, the name runs to the end of the string. Example: "a.b/c" gives "c".
            if (endindex <= begindex) endindex = path.Length;
            return path.Substring(begindex + 1, endindex - begindex - 1);
        }
        public static string GetPersistentFilePath()
        {
            return Application.persistentDataPath;
        }

        public static string GetCacheFilePath()
        {
            return Application.temporaryCachePath;
        }

        /// <summary>
        /// The result is a URL into the application archive rather than a plain directory path, and
        /// it is what the StreamingAssets storage type resolves to.
        /// </summary>
        public static string GetStreamingAssetsPath()
        {
            // Android 必须添加jar:file://前缀
            return "jar:file://" + Application.dataPath + "!/assets";
        }

        /// <summary>
        /// 获取/生成文件全路径。
        /// </summary>
        /// <param name="relativePath">相对路径（不包含文件名）</param>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public static string GetFullPath(string relativePath, string fileName, StorageType storageType)
        {
            var resultStr = "";
            // Every branch inserts the relative folder only when it is non-empty. Example:
            // Persistent with "res" and "a.bytes" gives persistentDataPath + "/res/a.bytes", and
            // with a null folder gives persistentDataPath + "/a.bytes".
            switch (storageType)
            {
                case StorageType.Cache:
                    if (string.IsNullOrEmpty(relativePath))
                        resultStr = string.Format("{0}/{1}", GetCacheFilePath(), fileName);
                    else
                    {
                        resultStr = string.Format("{0}/{1}/{2}", GetCacheFilePath(), relativePath, fileName);
                    }
                    break;
                case StorageType.Persistent:
                    if (string.IsNullOrEmpty(relativePath))
                        resultStr = string.Format("{0}/{1}", GetPersistentFilePath(), fileName);
                    else
                    {
                        resultStr = string.Format("{0}/{1}/{2}", GetPersistentFilePath(), relativePath, fileName);
                    }
                    break;
                case StorageType.StreamingAssets:
                    if (string.IsNullOrEmpty(relativePath))
                        resultStr = string.Format("{0}/{1}", Utility.GetStreamingAssetsPath(), fileName);
                    else
                    {
                        resultStr = string.Format("{0}/{1}/{2}", Utility.GetStreamingAssetsPath(), relativePath, fileName);
                    }
                    break;
                // Reached by Custom: the relative path is used as the base, and with no folder the
                // bare file name is returned.
                default:
                    if (string.IsNullOrEmpty(relativePath))
                        resultStr = fileName;
                    else
                    {
                        resultStr = string.Format("{0}/{1}", relativePath, fileName);
                    }
                    break;
            }
            return resultStr;
        }

        /// <summary>
        /// Hashes the bytes and returns the 16-byte digest as 32 lowercase hex characters; null
        /// input gives an empty string instead of a hash.
        /// </summary>
        public static string CalculateMD5(byte[] bytes)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            if (bytes != null)
            {
                byte[] result = md5.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < result.Length; i++)
                    sb.Append(result[i].ToString("x2"));
                return sb.ToString();
            }
            return "";
        }

        public static string CalculateMD5(string filepath, StorageType storageType)
        {
            // The relative folder is passed as null, so filepath is joined directly to the storage
            // root; a missing or unreadable file yields null bytes and therefore "".
            return CalculateMD5(Utility.ReadFile(null, filepath, storageType));
        }

        /// <summary>
        /// Encrypts the whole buffer in memory with DES, using the first 8 characters of encryptKey
        /// and the shared IV.
        /// </summary>
        public static byte[] DesEncrypt(byte[] bytes, string encryptKey)
        {
            // The key string must have at least 8 characters or Substring throws, and any
            // characters past the eighth are ignored, so keys sharing a prefix are the same key.
            byte[] key = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            using (MemoryStream ms = new MemoryStream())
            using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, IV), CryptoStreamMode.Write))
            {
                cs.Write(bytes, 0, bytes.Length);
                // FlushFinalBlock writes the last padded block; ms.ToArray taken before it would
                // miss the tail of the ciphertext.
                cs.FlushFinalBlock();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reverses DesEncrypt, so it needs the same 8-character key prefix and the same IV to get
        /// the original bytes back.
        /// </summary>
        public static byte[] DesDecrypt(byte[] bytes, string decryptKey)
        {
            byte[] key = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            using (MemoryStream ms = new MemoryStream())
            using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, IV), CryptoStreamMode.Write))
            {
                cs.Write(bytes, 0, bytes.Length);
                cs.FlushFinalBlock();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 获取相对路径（不存在则创建）
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="storageType"></param>
        /// <returns></returns>
        public static string GetPathIfNotExist(string relativePath, StorageType storageType)
        {
            string filePath = null;
            // StreamingAssets has no case, so filePath stays null, nothing is created and null is
            // returned; Custom with an empty path also returns null.
            switch (storageType)
            {
                case StorageType.Cache:
                    filePath = string.Format("{0}/{1}", GetCacheFilePath(), relativePath);
                    break;
                case StorageType.Persistent:
                    filePath = string.Format("{0}/{1}", GetPersistentFilePath(), relativePath);
                    break;
                case StorageType.Custom:
                    filePath = relativePath;
                    break;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            // Creates the whole folder chain when it is missing and leaves existing folders alone,
            // so it is fine to call before every write.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            return filePath;
        }

        /// <summary>
        /// 遍历指定目录及以下所有子目录
        /// </summary>
        /// <param name="path"></param>
        public static void FileTraverser(string path, ref List<string> fileList, params string[] ignoreTypes)
        {
            // The ignore list is copied, emptied of blank entries and lowercased so extension
            // matching ignores case.
            var ignoreTypeList = (ignoreTypes != null && ignoreTypes.Length > 0) ? new List<string>(ignoreTypes) : new List<string>();
            for (int i = ignoreTypeList.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(ignoreTypeList[i]))
                {
                    ignoreTypeList.RemoveAt(i);
                    continue;
                }
                ignoreTypeList[i] = ignoreTypeList[i].ToLower();
            }

            var directoryInfo = new DirectoryInfo(path ?? "");
            DirectoryInfo[] subDirs = directoryInfo.GetDirectories();         //获取子目录信息       
            FileInfo[] subFiles = directoryInfo.GetFiles();                   //获取目录下文件信息

            for (int i = 0; subFiles != null && subFiles.Length > i; i++)
            {
                // FileInfo.Extension includes the leading dot, so ignore types must be given as
                // ".meta", not "meta". Matching full paths are appended to the caller's list,
                // which must already exist.
                if (ignoreTypeList.Count <= 0 || ignoreTypeList.IndexOf(subFiles[i].Extension.ToLower()) < 0)     //非忽略目录输出文件目录
                    fileList.Add(subFiles[i].FullName);

            }
            // Files of a folder are listed before its subfolders are visited. The original
            // ignoreTypes array is passed down, so each level rebuilds the lowercase list.
            for (int i = 0; subDirs != null && subDirs.Length > i; i++)      //遍历所有文件夹并输出文件夹路径
            {
                FileTraverser(subDirs[i].FullName, ref fileList, ignoreTypes);
            }
        }

        /// <summary>
        /// 删除文件及以下所有子文件
        /// </summary>
        /// <param name="path"></param>
        public static bool DeleteAllFile(string fullPath)
        {
            // Deletes every file under fullPath, descending through subfolders, but leaves the
            // folder tree itself in place. It returns false only when fullPath is not an existing
            // directory.
            if (Directory.Exists(fullPath))
            {
                //获取文件信息
                FileInfo[] subFiles = new DirectoryInfo(fullPath).GetFiles();
                if (null == subFiles)
                {
                    return true;
                }
                for (int i = 0; i < subFiles.Length; i++)
                {
                    File.Delete(fullPath + "/" + subFiles[i].Name);
                }

                string[] strDirs = Directory.GetDirectories(fullPath);
                if (null == strDirs)
                {
                    return true;
                }

                for (int i = 0; i < strDirs.Length; i++)
                {
                    subFiles = new DirectoryInfo(strDirs[i]).GetFiles();
                    if (subFiles != null)
                    {
                        for (int j = 0; j < subFiles.Length; j++)
                        {
                            File.Delete(strDirs[i] + "/" + subFiles[j].Name);
                        }

                        DeleteAllFile(strDirs[i]);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the source tree into dstPath recursively, overwriting files of the same name and
        /// keeping destination files that have no source counterpart.
        /// </summary>
        public static void CopyDir(string srcPath, string dstPath)
        {
            try
            {
                string destFile = string.Empty;

                DirectoryInfo dir = new DirectoryInfo(srcPath);
                foreach (FileSystemInfo fInfo in dir.GetFileSystemInfos())       //遍历源目录下的所有文件目录
                {
                    destFile = Path.Combine(dstPath, fInfo.Name);

                    // The destination folder is created inside the loop, so an empty source folder
                    // produces no destination folder.
                    if (!Directory.Exists(dstPath))
                    {
                        Directory.CreateDirectory(dstPath);
                    }

                    if (fInfo is DirectoryInfo)                                 //判断是文件目录还是文件
                    {
                        if (!Directory.Exists(destFile))
                        {
                            Directory.CreateDirectory(destFile);
                        }
                        CopyDir(fInfo.FullName, destFile);                        //递归调用来复制文件目录
                    }
                    else                                                            //是文件
                    {
                        File.Copy(fInfo.FullName, destFile, true);              //true表示可以覆盖同名文件
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the URL unchanged.
        /// </summary>
        public static string ConverWWWUrl(string originUrl)
        {
            return originUrl;
        }

        /// <summary>
        /// The prefix is added only when it is missing, so calling this twice on the same URL does
        /// not double it.
        /// </summary>
        public static string ConverWWWUrlForStreaming(string url)
        {
            // Android 必须添加jar:file://前缀
            if (!url.StartsWith("jar:file://"))
            {
                url = "jar:file://" + url;
            }

            return url;
        }
        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="relativePath">文件相对</param>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public static bool WriteFile(byte[] data, string relativePath, string fileName, StorageType storageType)
        {
            try
            {
                // The folder must exist before WriteAllBytes. For StreamingAssets this creates
                // nothing, and the write then fails and returns false.
                Utility.GetPathIfNotExist(relativePath, storageType);
                var fileFullPath = Utility.GetFullPath(relativePath, fileName, storageType);
                if (File.Exists(fileFullPath))
                {
                    // An existing file is removed first, so the new bytes replace it completely.
                    File.Delete(fileFullPath);
                }
                File.WriteAllBytes(fileFullPath, data);
                return true;
            }
            catch (Exception e)
            {
                // Any failure, such as a bad path, a missing folder or a null data array, is
                // reported only as false.
                return false;
            }
        }

        /// <summary>
        /// 读文件
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static byte[] ReadFile(string relativePath, string fileName, StorageType storageType)
        {
            try
            {
                // Returns null both when the file is absent and when reading throws, so callers
                // cannot tell the two apart.
                var fileFullPath = Utility.GetFullPath(relativePath, fileName, storageType);
                if (File.Exists(fileFullPath))
                {
                    return File.ReadAllBytes(fileFullPath);
                }
                else
                {
                    return null;
                }

            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="relativePath">相对路径</param>
        /// <param name="fileName">文件名</param>
        /// <param name="storageType">存储形式</param>
        /// <returns></returns>
        public static bool IsFileExist(string relativePath, string fileName, StorageType storageType)
        {
            try
            {
                // Any exception while building or checking the path is reported as false.
                var fileFullPath = Utility.GetFullPath(relativePath, fileName, storageType);
                return File.Exists(fileFullPath);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="relativePath">相对路径</param>
        /// <param name="fileName">文件名</param>
        /// <param name="storageType">存储形式</param>
        /// <returns></returns>
        public static bool DeleteFile(string relativePath, string fileName, StorageType storageType)
        {
            try
            {
                // Returns true also when the file did not exist, since the goal of the file being
                // absent is met either way.
                var fileFullPath = Utility.GetFullPath(relativePath, fileName, storageType);
                if (File.Exists(fileFullPath))
                {
                    File.Delete(fileFullPath);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores t as key + ".bytes" in the persistent root. Passing null removes that file
        /// instead, so a null write followed by a read gives null.
        /// </summary>
        public static bool WriteFile<T>(string key, T t) where T : class
        {
            if (t == null)
            {
                DeleteFile(key);
                return true;
            }
            var bytes = Serialize(t);
            return WriteFile(bytes, null, key + ".bytes", StorageType.Persistent);
        }

        public static T ReadFile<T>(string key) where T : class
        {
            // A missing file returns null, which is default(T) for a class type.
            byte[] buffer = ReadFile(null, key + ".bytes", StorageType.Persistent);
            if (buffer == null)
            {
                return default(T);
            }
            T retValue;
            try
            {
                retValue = Deserialize<T>(buffer);
            }
            catch
            {
                // A file that fails to deserialize is deleted, so later reads return null without
                // retrying the same bad data.
                DeleteFile(key);
                retValue = default(T);
            }
            return retValue;
        }

        public static void DeleteFile(string key)
        {
            DeleteFile(null, key + ".bytes", StorageType.Persistent);
        }

        /// <summary>
        /// The object graph is written with BinaryFormatter, so T and everything it references must
        /// be marked serializable or Serialize throws.
        /// </summary>
        public static byte[] Serialize<T>(T t) where T : class
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, t);
                return ms.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] bs) where T : class
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream(bs))
            {
                // The result goes through "as T", so data holding a different type yields null
                // rather than an exception.
                return bf.Deserialize(ms) as T;
            }
        }

        /// <summary>
        /// 计算出需要更新的资源列表
        /// </summary>
        /// <param name="localRes">本地资源列表</param>
        /// <param name="serverRes">服务器资源列表</param>
        /// <param name="storageDic">返回资源大小字典  key--res值</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetUpdateResList(ResourcesInfo localRes, ResourcesInfo serverRes, ref Dictionary<string, long> storageDic)
        {
            // Compares two manifests and returns every server entry that is missing locally or
            // whose value differs, mapped to its server value. storageDic receives each such
            // entry's server size. Example: server "a|h2|100" and local "a|h1" give a→h2 and size
            // a→100.
            Dictionary<string, string> newResDict = new Dictionary<string, string>();
            Dictionary<string, long> newStorageDic = new Dictionary<string, long>();
            Dictionary<string, string> localResDict = new Dictionary<string, string>();
            Dictionary<string, string> serverResDict = new Dictionary<string, string>();
            Dictionary<string, long> localStorageDic = new Dictionary<string, long>();
            Dictionary<string, long> serverResStorageDic = new Dictionary<string, long>();
            ParseResourcesInfo(localRes, ref localResDict, ref localStorageDic);
            ParseResourcesInfo(serverRes, ref serverResDict, ref serverResStorageDic);
            foreach (var item in serverResDict)
            {
                // Entries only on the local side are never reported, because the loop walks only
                // the server list.
                if (!localResDict.ContainsKey(item.Key))
                {
                    newResDict.Add(item.Key, item.Value);
                    // A server entry without a size field already has 0 in serverResStorageDic, so
                    // the 0 in this branch is reached only if the two dictionaries differ in keys.
                    if (serverResStorageDic.ContainsKey(item.Key)) newStorageDic.Add(item.Key, serverResStorageDic[item.Key]);
                    else newStorageDic.Add(item.Key, 0);
                }
                else
                {
                    string localValue = "";
                    // Values are compared as exact strings, including case.
                    if (localResDict.TryGetValue(item.Key, out localValue) && !item.Value.Equals(localValue))
                    {
                        newResDict.Add(item.Key, item.Value);
                        if (serverResStorageDic.ContainsKey(item.Key)) newStorageDic.Add(item.Key, serverResStorageDic[item.Key]);
                        else newStorageDic.Add(item.Key, 0);
                    }
                }
            }
            // The caller's dictionary is replaced by a new one, not filled, so entries it held
            // before are dropped.
            storageDic = newStorageDic;
            return newResDict;
        }

        /// <summary>
        /// 解析资源清单
        /// </summary>
        /// <param name="info"></param>
        /// <param name="dict"></param>
        private static void ParseResourcesInfo(ResourcesInfo info, ref Dictionary<string, string> dict, ref Dictionary<string, long> storageDic)
        {
            // Splits each manifest line into name, value and optional size and adds them to the
            // two dictionaries. A null info or a null list parses as empty.
            List<string> list = new List<string>();
            string[] split;
            long size = 0;

            if (info != null && info.ResList != null)
            {
                list.AddRange(info.ResList);
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Each entry must contain at least one '|' or reading split[1] throws.
                split = list[i].Split('|');
                // A name that appears twice in one manifest makes Add throw, which aborts
                // GetUpdateResList.
                dict.Add(split[0], split[1]);
                size = 0;
                // A missing or non-numeric third field leaves the size at 0.
                if (split.Length >= 3) long.TryParse(split[2], out size);
                storageDic.Add(split[0], size);
            }
        }

        /// <summary>
        /// Returns a negative, zero or positive number as ver1 is lower, equal or higher, taken as
        /// the difference of the first components that differ. Example: "1.2.3" against "1.10"
        /// compares 1 with 1, then 2 with 10, and returns -8. A null or empty input compares as
        /// equal.
        /// </summary>
        public static int CompareVersion(string ver1, string ver2)
        {
            if (string.IsNullOrEmpty(ver1) || string.IsNullOrEmpty(ver2))
            {
                return 0;
            }
            var v1 = ver1.Split('.');
            var v2 = ver2.Split('.');
            var NUMBER = 4;
            if (v1 == null || v2 == null)
            {
                return 0;
            }
            if (v2.Length != v2.Length)
            {
                return 0;
            }
            int res1 = 0;
            int res2 = 0;
            // When ver1 has a single component, only the first component of each version is
            // compared and anything after it in ver2 is ignored.
            if (1 == v1.Length)
            {
                int.TryParse(v1[0], out res1);
                int.TryParse(v2[0], out res2);
                if (res1 != res2)
                {
                    return res1 - res2;
                }
            }
            else
            {
                for (int i = 0; i < NUMBER; i++)
                {
                    res1 = 0;
                    if (i < v1.Length)
                    {
                        int.TryParse(v1[i], out res1);
                    }
                    res2 = 0;
                    if (i < v2.Length)
                    {
                        int.TryParse(v2[i], out res2);
                    }
                    if (res1 != res2)
                    {
                        return res1 - res2;
                    }
                }
            }
            return 0;
        }
    }
}
