/*
 * Sets up and shuts down the LogUtil logger: a static table of log tags, and a one-time
 * initialization that configures LogUtil and points its output at a dated file under the
 * persistent data folder. It also offers flush and close calls and two exception-report hooks with
 * empty bodies. Messages reach LogUtil.HandleLog through Unity's threaded log event only after
 * InitLogUtil has subscribed it.
 */
using System;
using UnityEngine;

using System.IO;
namespace P.Tools
{
    public class LogUtilHelper
    {
        /// <summary>
        /// Each entry pairs a LogType with a display name, a color name and a number, in the order
        /// LogUtil.LogTag's constructor takes them.
        /// </summary>
        public static LogUtil.LogTag[] logTag = new LogUtil.LogTag[] {
             new LogUtil.LogTag(LogType.Default, "Default", "gray", 12),
             new LogUtil.LogTag(LogType.UI, "UI", "yellow", 12),
             new LogUtil.LogTag(LogType.Net, "Net", "orange", 12),
             new LogUtil.LogTag(LogType.Skill, "Skill", "gray", 12),
             new LogUtil.LogTag(LogType.Sync, "Sync", "gray", 12),

             new LogUtil.LogTag(LogType.Battle, "Battle", "brown", 16),
             new LogUtil.LogTag(LogType.Res, "Res", "yellow", 16),
             new LogUtil.LogTag(LogType.Pay, "Pay", "yellow", 16),
             new LogUtil.LogTag(LogType.GameObjectCreate, "GameObjectCreate", "yellow", 16),

             new LogUtil.LogTag(LogType.Update, "Update", "red", 20),
             new LogUtil.LogTag(LogType.Match, "Match", "orange", 20),
             new LogUtil.LogTag(LogType.AI, "AI", "lightblue", 20),
        };

        private static bool _inited = false;

        public static void InitLogUtil()
        {
            // The flag stops repeated calls from adding HandleLog to logMessageReceivedThreaded
            // again, which would deliver each message to it more than once.
            if (_inited)
            {
                return;
            }
            _inited = true;
            LogUtil.EnableWriteLog = false;
            LogUtil.EnableFilter = true;
            LogUtil.EnableStackTrace = true;
            LogUtil.EnableLimitWrite = true;
            LogUtil.EnableFrameCount = false;
            LogUtil.EnableTime = false;
            string curDate = LogUtil.GetCurrentDateTimeToString();
            string logDir = Application.persistentDataPath + "/Log";
            // The Log folder is created first because the output path set next points inside it.
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            LogUtil.SetOutputPath(logDir + "/log_" + curDate + ".txt");
            LogUtil.LogDelegate = null;
            LogUtil.EnableLogDelegate = false;
            Application.logMessageReceivedThreaded += LogUtil.HandleLog;
        }

        public static void FlushLogUtil()
        {
            LogUtil.FlushOutput();
        }

        public static void CloseLogUtil()
        {
            LogUtil.EnableFrameCount = false;
            LogUtil.EnableTime = false;
            LogUtil.CloseOutput();
        }

        /// <summary>
        /// Builds one preference key per tag, for example "LogFilter_Net" for the Net tag.
        /// </summary>
        public static string GetPrefsKey(string tagName)
        {
            return "LogFilter_" + tagName;
        }

        public static void ReportException(System.Exception ex, string ext)
        {
        }

        public static void ReportException(string error, string issue, string stack)
        {
        }
    }
}
