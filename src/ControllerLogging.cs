/*
 * Defines log category and priority levels and a logger that sends each message to a shared
 * utility under one fixed log file name.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using talnenia.Common;

namespace talnenia.Controller
{
    public enum LogCategory
    {
        Debug,
        Exception,
        Info,
        Warn

    }

    /// <summary>
    /// Lower numbers mean higher priority; None sits at zero, below High.
    /// </summary>
    public enum LogPriority
    {
        None = 0,
        High = 1,
        Medium = 2,
        Low = 3
    }
    public class ControllerLogging
    {
        /// <summary>
        /// Category and priority do not change the call: every message goes out with an empty
        /// second argument and the same file name.
        /// </summary>
        public void Log(string message, LogCategory category, LogPriority priority)
        {
            CommonUtil.Log(message, "", "ActiveBridge.log");
        }

    }
}
