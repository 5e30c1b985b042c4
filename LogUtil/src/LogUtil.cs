/*
 * A static logging facade for Unity that builds each message in a StringBuilder (optional time,
 * optional frame count, optional tag name, then the text wrapped in rich-text color and size
 * markup) and hands it to Debug.Log, LogWarning or LogError. Most Log and LogWarning overloads
 * carry Conditional("TRACE_LOG"), so their calls are dropped at compile time unless that symbol is
 * defined; LogError always runs. Tag filtering shares one dictionary of registered LogTag entries.
 * HandleLog has the shape of a Unity log callback: it writes lines to the StreamWriter opened by
 * SetOutputPath, counts them to flush periodically, and can stop writing after a cap.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class LogUtil
{
    /// <summary>
    /// Remembered even when no writer is opened, so OutputPath reports the last requested path
    /// rather than the open file.
    /// </summary>
    private static string sOutputPath = string.Empty;
    private static StreamWriter sStreamWriter = null;
    private static bool sEnableLimitWrite = false;
    /// <summary>
    /// Upper bound on lines HandleLog writes in total, checked only while sEnableLimitWrite is
    /// true.
    /// </summary>
    private static int sMaxErrorMsgCount = 256;
    private static bool sEnableWriteLog = false;
    private static bool sAutoFlush = false;
    /// <summary>
    /// Number of lines HandleLog buffers before it calls FlushOutput itself; with the default of
    /// 16, the sixteenth line triggers a flush and resets sCurWriteCount to 0.
    /// </summary>
    private static int sFlushWriteCount = 16;
    private static Encoding sEncoding = Encoding.UTF8;
    private static bool sEnableTime = false;
    private static bool sEnableFrameCount = false;
    private static bool sEnableStackTrace = true;
    private static bool sEnableLogDelegate = false;

    /// <summary>
    /// Defaults to false, so every filtered Log overload prints nothing until EnableFilter is set.
    /// </summary>
    private static bool sEnableFilter;

    /// <summary>
    /// Lines since the last flush; reset by FlushOutput.
    /// </summary>
    private static int sCurWriteCount = 0;
    /// <summary>
    /// Lines written since startup, only advanced while the limit is enabled and never reset here,
    /// so once it reaches sMaxErrorMsgCount writing stays off until the cap is raised.
    /// </summary>
    private static int sTotalWriteCount = 0;
    /// <summary>
    /// Keyed by tagID; a tagged Log call prints only if its tag is present here.
    /// </summary>
    private static Dictionary<int, LogTag> sLogFilter = new Dictionary<int, LogTag>(16);

    public delegate void LogDelegateType(string str);
    private static LogDelegateType sLogDelegate = null;

    public struct LogTag
    {
        public int tagID;
        public string tagName;
        public string tagColor;
        public int tagSize;

        public LogTag(int id, string name, string color = null, int size = -1)
        {
            tagID = id;
            tagName = name;
            tagColor = color;
            tagSize = size;
        }
    }

    public static void AddFilter(ref LogTag tag)
    {
        // A duplicate ID is ignored, so the first registered name, color and size stay in effect;
        // remove the tag first to replace it.
        if (!sLogFilter.ContainsKey(tag.tagID))
        {
            sLogFilter.Add(tag.tagID, tag);
        }
    }

    public static void ClearFiler()
    {
        sLogFilter.Clear();
    }

    public static void CloseOutput()
    {
        if (null != sStreamWriter)
        {
            try
            {
                sStreamWriter.Close();
            }
            catch (System.Exception e)
            {
                // The writer is cleared even if Close threw, so a later SetOutputPath can open a
                // new one.
                if (null != e)
                {
                    System.Console.WriteLine(e.ToString());
                }
            }
            sStreamWriter = null;
        }
    }

    public static bool ContainFiler(int tagID)
    {
        return sLogFilter.ContainsKey(tagID);
    }

    public static string DateTimeToString(DateTime time)
    {
        // Turns '/', ' ' and ':' from the culture-dependent default format into '_'; any other
        // separators the current culture produces are kept as they are.
        return time.ToString().Replace('/', '_').Replace(' ', '_').Replace(':', '_');
    }

    public static void FlushOutput()
    {
        if (sEnableWriteLog && null != sStreamWriter)
        {
            try
            {
                sStreamWriter.Flush();
            }
            catch (System.Exception e)
            {
                if (null != e)
                {
                    System.Console.WriteLine(e.ToString());
                }
            }
        }
        // The counter resets even when writing is disabled or the flush failed, so the next
        // automatic flush is again sFlushWriteCount lines away.
        sCurWriteCount = 0;
    }

    public static string GetCurrentDateTimeToString()
    {
        return DateTimeToString(DateTime.Now);
    }

    public static void HandleLog(string log, string stackTrace, LogType type)
    {
        if (sEnableWriteLog && null != sStreamWriter)
        {
            // With the limit off, sTotalWriteCount is not checked at all.
            if (!sEnableLimitWrite || sTotalWriteCount < sMaxErrorMsgCount)
            {
                // The delegate sees only Error and Exception messages and runs before the file
                // write, so it is called even if the write then throws.
                if (null != sLogDelegate && sEnableLogDelegate)
                {
                    if (LogType.Error == type || LogType.Exception == type)
                    {
                        sLogDelegate(log);
                    }
                }

                try
                {
                    sStreamWriter.WriteLine(log);
                    // Only errors and exceptions get their stack trace written as a second line;
                    // logs and warnings are written as the message alone.
                    if (LogType.Error == type || LogType.Exception == type)
                    {
                        sStreamWriter.WriteLine(stackTrace);
                    }
                }
                catch (System.Exception e)
                {
                    if (null != e)
                    {
                        System.Console.WriteLine(e.ToString());
                    }
                }

                // Counted even when the write threw, so failed writes still move toward the next
                // flush and toward the cap.
                ++sCurWriteCount;
                if (sEnableLimitWrite)
                {
                    ++sTotalWriteCount;
                }
                // Unity log callbacks carry no tag, so every message reaching here is written
                // regardless of the tag filter.
                if (!sAutoFlush && sCurWriteCount >= sFlushWriteCount)
                {
                    FlushOutput();
                }
            }
        }
    }

    [Conditional("TRACE_LOG")]
    public static void Log(int tag, string format, params object[] args)
    {
        LogTag logTag;
        // Nothing is printed, not even an error, when filtering is off or the tag was never added;
        // the null check on format therefore only fires for registered tags.
        if (EnableFilter && sLogFilter.TryGetValue(tag, out logTag))
        {
            if (null == format)
            {
                throw new System.ArgumentNullException("format");
            }

            // Only an initial capacity guess that the builder grows past as needed, for example a
            // 10-character format with 3 args starts at 15.
            StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
            _AppendTime(ref builder);
            _AppendFrameCount(ref builder);
            _AppendTag(ref builder, ref logTag);
            // The tag's own color and size are used; a tag built with the constructor default has
            // size -1.
            _AppendFormat(ref builder, format, logTag.tagColor, logTag.tagSize, args);
            Debug.Log(builder.ToString());
        }
    }

    /// <summary>
    /// Same filter rule as the first overload, but the color and size passed in replace the tag's,
    /// and the tag name is printed only when it is non-empty.
    /// </summary>
    [Conditional("TRACE_LOG")]
    public static void Log(int tag, string color, int size, string format, params object[] args)
    {
        LogTag logTag;
        if (EnableFilter && sLogFilter.TryGetValue(tag, out logTag))
        {
            if (null == format)
            {
                throw new System.ArgumentNullException("format");
            }

            StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
            _AppendTime(ref builder);
            _AppendFrameCount(ref builder);
            if (!string.IsNullOrEmpty(logTag.tagName))
            {
                _AppendTag(ref builder, logTag.tagName);
            }
            _AppendFormat(ref builder, format, color, size, args);
            Debug.Log(builder.ToString());
        }
    }

    public static void LogError(string format, params object[] args)
    {
        if (null == format)
        {
            throw new System.ArgumentNullException("format");
        }

        StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
        _AppendTime(ref builder);
        _AppendFrameCount(ref builder);
        // Without args the format is appended literally, so text containing braces does not go
        // through AppendFormat and cannot raise a FormatException.
        if (null != args && args.Length > 0)
        {
            builder.AppendFormat(format, args);
        }
        else
        {
            builder.Append(format);
        }
        if (sEnableStackTrace)
        {
            // The trace is captured here, so it includes this method's own frame.
            builder.AppendFormat("\n{0}", new StackTrace().ToString());
        }
        Debug.LogError(builder.ToString());
    }

    public static void LogError(int tag, string format, params object[] args)
    {
        if (null == format)
        {
            throw new System.ArgumentNullException("format");
        }

        StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
        _AppendTime(ref builder);
        _AppendFrameCount(ref builder);
        LogTag logTag;
        // The message is always printed; the filter only decides whether the tag name prefix is
        // added, and an unregistered tag leaves logTag at its default values for color and size.
        if (sLogFilter.TryGetValue(tag, out logTag) && EnableFilter)
        {
            _AppendTag(ref builder, ref logTag);
        }
        _AppendFormat(ref builder, format, logTag.tagColor, logTag.tagSize, args);
        if (sEnableStackTrace)
        {
            builder.AppendFormat("\n{0}", new StackTrace().ToString());
        }
        Debug.LogError(builder.ToString());
    }

    [Conditional("TRACE_LOG")]
    public static void LogWarning(string format, params object[] args)
    {
        if (null == format)
        {
            throw new System.ArgumentNullException("format");
        }

        StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
        _AppendTime(ref builder);
        _AppendFrameCount(ref builder);
        if (null != args && args.Length > 0)
        {
            builder.AppendFormat(format, args);
        }
        else
        {
            builder.Append(format);
        }
        Debug.LogWarning(builder.ToString());
    }

    [Conditional("TRACE_LOG")]
    public static void LogWarning(int tag, string format, params object[] args)
    {
        if (null == format)
        {
            throw new System.ArgumentNullException("format");
        }

        StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
        _AppendTime(ref builder);
        _AppendFrameCount(ref builder);
        LogTag logTag;
        // As in LogError, the warning prints whether or not the tag passes the filter; only the
        // name prefix depends on it.
        if (sLogFilter.TryGetValue(tag, out logTag) && EnableFilter)
        {
            _AppendTag(ref builder, ref logTag);
        }
        _AppendFormat(ref builder, format, logTag.tagColor, logTag.tagSize, args);
        Debug.LogWarning(builder.ToString());
    }

    [Conditional("TRACE_LOG")]
    public static void LogWarning(int tag, string color, int size, string format, params object[] args)
    {
        if (null == format)
        {
            throw new System.ArgumentNullException("format");
        }

        StringBuilder builder = new StringBuilder(format.Length + ((null == args ? 0 : args.Length) + 2));
        _AppendTime(ref builder);
        _AppendFrameCount(ref builder);
        LogTag logTag;
        // EnableFilter is not consulted here, and the lookup result is ignored; an unregistered
        // tag simply yields an empty name and no prefix.
        sLogFilter.TryGetValue(tag, out logTag);
        if (!string.IsNullOrEmpty(logTag.tagName))
        {
            _AppendTag(ref builder, logTag.tagName);
        }
        _AppendFormat(ref builder, format, color, size, args);
        Debug.LogWarning(builder.ToString());

    }

    public static bool RemoveFilter(int tagID)
    {
        return sLogFilter.Remove(tagID);
    }

    public static void SetOutputPath(string outputPath)
    {
        SetOutputPath(outputPath, Encoding.UTF8);
    }

    public static void SetOutputPath(string outputPath, Encoding encoding, bool autoFlush = false)
    {
        sEncoding = encoding;
        sOutputPath = outputPath;

        // A writer is opened only if EnableWriteLog is already true. Set that flag before calling
        // this, or no file is opened. A writer already open is closed first.
        if (sEnableWriteLog)
        {
            CloseOutput();
            if (!string.IsNullOrEmpty(sOutputPath))
            {
                try
                {
                    // The second argument opens the file in append mode, so earlier runs' output
                    // is kept.
                    sStreamWriter = new StreamWriter(sOutputPath, true, sEncoding);
                }
                catch(System.Exception e)
                {
                    if (null != e)
                    {
                        System.Console.WriteLine(e.ToString());
                    }
                    // Leaving the writer null makes HandleLog skip all writes until a later call
                    // succeeds.
                    sStreamWriter = null;
                }
                if (null != sStreamWriter)
                {
                    // This sets flushing on the writer itself; sAutoFlush, which HandleLog reads
                    // to decide on its own periodic flush, is not changed by this call.
                    sStreamWriter.AutoFlush = autoFlush;
                }
            }
            else
            {
                sStreamWriter = null;
            }

        }
    }

    /// <summary>
    /// Formats first into a separate builder so the result can be placed inside the markup in one
    /// AppendFormat; the trailing space separates messages in the console.
    /// </summary>
    private static void _AppendFormat(ref StringBuilder builder, string format, string color, int size, params object[] args)
    {
        StringBuilder format_builder = new StringBuilder();
        if (null != args && args.Length > 0)
        {
            format_builder.AppendFormat(format, args);
        }
        else
        {
            format_builder.Append(format);
        }
        // The color and size values are written unchecked, so a null color or a non-positive size
        // still produce the tags.
        builder.AppendFormat("<color={0}><size={1}>{2}</size></color> ", color, size, format_builder.ToString());
    }

    private static void _AppendFrameCount(ref StringBuilder builder)
    {
        if (sEnableFrameCount)
        {
            // Time.frameCount is a Unity API, so this only works where Unity's time system is
            // available.
            string frame = Time.frameCount.ToString();
            builder.AppendFormat("[Frame:{0}] ", frame);
        }
    }

    private static void _AppendTag(ref StringBuilder builder, ref LogTag logTag)
    {
        builder.AppendFormat("{0} : ", logTag.tagName);
    }

    private static void _AppendTag(ref StringBuilder builder, string tagName)
    {
        builder.AppendFormat("{0} : ", tagName);
    }

    private static void _AppendTime(ref StringBuilder builder)
    {
        if (sEnableTime)
        {
            // Uses local time with a fixed pattern, independent of the culture used by
            // DateTimeToString.
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            builder.AppendFormat("[Time:{0}] ", time);
        }
    }

    public static string OutputPath
    {
        get
        {
            return sOutputPath;
        }
    }

    /// <summary>
    /// Lowering this below the number of lines already written stops HandleLog writing at once when
    /// the limit is enabled.
    /// </summary>
    public static int MaxErrorMsgCount
    {
        get
        {
            return sMaxErrorMsgCount;
        }

        set
        {
            sMaxErrorMsgCount = value;
        }
    }

    /// <summary>
    /// Must be true before SetOutputPath for a file to be opened; setting it false later stops
    /// writes and flushes but leaves the file open until CloseOutput.
    /// </summary>
    public static bool EnableWriteLog
    {
        get
        {
            return sEnableWriteLog;
        }

        set
        {
            sEnableWriteLog = value;
        }
    }

    /// <summary>
    /// Read-only; it only reflects the field that HandleLog checks.
    /// </summary>
    public static bool AutoFlush
    {
        get
        {
            return sAutoFlush;
        }
    }

    public static int FlushWriteCount
    {
        get
        {
            return sFlushWriteCount;
        }

        set
        {
            sFlushWriteCount = value;
        }
    }

    /// <summary>
    /// Changed only through SetOutputPath, which stores the encoding even when no file is opened.
    /// </summary>
    public static Encoding Encoding
    {
        get
        {
            return sEncoding;
        }
    }

    public static bool EnableTime
    {
        get
        {
            return sEnableTime;
        }

        set
        {
            sEnableTime = value;
        }
    }

    public static bool EnableFrameCount
    {
        get
        {
            return sEnableFrameCount;
        }

        set
        {
            sEnableFrameCount = value;
        }
    }

    public static bool EnableStackTrace
    {
        get
        {
            return sEnableStackTrace;
        }

        set
        {
            sEnableStackTrace = value;
        }
    }

    /// <summary>
    /// Turning the limit off and on again resumes counting from the previous total instead of from
    /// zero.
    /// </summary>
    public static bool EnableLimitWrite
    {
        get
        {
            return sEnableLimitWrite;
        }

        set
        {
            sEnableLimitWrite = value;
        }
    }

    /// <summary>
    /// Called synchronously from HandleLog, so a slow or throwing delegate affects that log
    /// callback directly.
    /// </summary>
    public static LogDelegateType LogDelegate
    {
        get
        {
            return sLogDelegate;
        }

        set
        {
            sLogDelegate = value;
        }
    }

    /// <summary>
    /// Both this flag and a non-null delegate are needed before HandleLog invokes it.
    /// </summary>
    public static bool EnableLogDelegate
    {
        get
        {
            return sEnableLogDelegate;
        }

        set
        {
            sEnableLogDelegate = value;
        }
    }

    /// <summary>
    /// Gates every tagged Log overload; for tagged LogError and the two-argument tagged LogWarning
    /// it only controls the tag name prefix.
    /// </summary>
    public static bool EnableFilter
    {
        get
        {
            return sEnableFilter;
        }

        set
        {
            sEnableFilter = value;
        }
    }
}
