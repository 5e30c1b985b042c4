// Unzips an archive into a folder over several frames, reporting progress as it goes.
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public class ZipUtility
{
    public delegate void ShowProgress(long now, long all);

    /// <summary>
    /// Coroutine writing one entry a frame under targetDir; progress gets the uncompressed bytes
    /// written so far and in all. onStart runs once the archive opens. result.Value ends true when
    /// every entry is written, false when the file is missing, not a zip or an entry fails.
    /// </summary>
    public static IEnumerator UnzipAsync(string zipFile, string targetDir, ClassWrapper<bool> result, ShowProgress progress, Action onStart)
    {
        result.Value = false;
        ZipFile zip = Open(zipFile);
        if (zip == null)
        {
            yield break;
        }

        using (zip)
        {
            long all = 0;
            long now = 0;
            foreach (ZipEntry entry in zip)
            {
                all += entry.Size;
            }

            onStart?.Invoke();
            foreach (ZipEntry entry in zip)
            {
                if (!Extract(zip, entry, targetDir))
                {
                    yield break;
                }
                now += entry.Size;
                progress?.Invoke(now, all);
                yield return null;
            }
        }
        result.Value = true;
    }

    private static ZipFile Open(string zipFile)
    {
        try
        {
            return new ZipFile(zipFile);
        }
        catch (Exception e)
        {
            LogUtil.LogError(LogType.Res, "can't open zip {0}: {1}", zipFile, e.Message);
            return null;
        }
    }

    private static bool Extract(ZipFile zip, ZipEntry entry, string targetDir)
    {
        try
        {
            string path = Path.Combine(targetDir, entry.Name);
            if (entry.IsDirectory)
            {
                Directory.CreateDirectory(path);
                return true;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream input = zip.GetInputStream(entry))
            using (FileStream output = File.Create(path))
            {
                input.CopyTo(output);
            }
            return true;
        }
        catch (Exception e)
        {
            LogUtil.LogError(LogType.Res, "can't unzip {0}: {1}", entry.Name, e.Message);
            return false;
        }
    }
}
