/*
 * Builds prefixed log messages and passes each one to every ILog in a static list, which the
 * static constructor fills with a single UnityLog. Log, Warn and Error format their text the same
 * way and differ only in the prefix and in which sink method they call. Exception collects the
 * exception's type, message and stack, one level of inner exception and an optional note, and
 * sends the result as an error.
 */
using System;
using System.Collections.Generic;

namespace Common.Log
{
    /// <summary>
    /// 日志控制器
    /// </summary>
    public class Logger
    {
        private const string HEAD_LOG = "[INFO] ";
        private const string HEAD_ERROR = "[ERROR] ";
        private const string HEAD_WARNING = "[WARN] ";
        private const string HEAD_EXCEPTION = "[EXCEPTION] ";

        static private List<ILog> _logs;

        static Logger()
        {
            _logs = new List<ILog>();
            _logs.Add(new UnityLog());
        }

        /// <summary>
        /// With objs, formats goes through String.Format, so literal braces must be doubled; without,
        /// it is logged as it is (raw JSON or user text may be passed alone).
        /// </summary>
        public static void Log(string formats, params object[] objs)
        {
            string msg = HEAD_LOG + (objs.Length == 0 ? formats : String.Format(formats, objs));
            DoLog(msg);
        }

        public static void Warn(string formats, params object[] objs)
        {
            // Same formatting rule as Log: String.Format runs only when arguments are given.
            string msg = HEAD_WARNING + (objs.Length == 0 ? formats : String.Format(formats, objs));
            DoWarn(msg);
        }

        public static void Error(string formats, params object[] objs)
        {
            string msg = HEAD_ERROR + (objs.Length == 0 ? formats : String.Format(formats, objs));
            DoError(msg);
        }

        public static void Exception(string msg,  Exception ex)
        {
            // ex must not be null, since its type is read at once; only the first inner exception
            // is added, and deeper ones are not walked.
            string exMsg = HEAD_EXCEPTION + "type: " + ex.GetType() + "\nmsg: " + ex.Message + "\nstack:\n" + ex.StackTrace;
            if (ex.InnerException != null)
            {
                exMsg += "\ninner exception:\ntype: " + ex.InnerException.GetType() + "\nmsg: " + ex.InnerException.Message + "\nstack:\n" + ex.InnerException.StackTrace;
            }
            // A null msg leaves out the custom line.
            if (msg != null)
            {
                exMsg += "\ncustom msg: " + msg;
            }
            DoError(exMsg);
        }

        private static void DoLog(string msg)
        {
            // Sinks receive each message in list order, and any ILog added to _logs gets every
            // later message.
            for (int i = 0; i < _logs.Count; i++)
            {
                _logs[i].Log(msg);
            }
        }

        private static void DoWarn(string msg)
        {
            for (int i = 0; i < _logs.Count; i++)
            {
                _logs[i].Warn(msg);
            }
        }

        private static void DoError(string msg)
        {
            for (int i = 0; i < _logs.Count; i++)
            {
                _logs[i].Error(msg);
            }
        }
    }
}
