/*
 * Holds about-screen values as a plain settable property bag; every value except the ongoing flag
 * is a string.
 */
using System;
using Microsoft.Win32;
using System.Security.Principal;
using System.Management;
using System.Xml.Serialization;
using Newtonsoft.Json;
using talnenia.Common;
using System.ServiceProcess;

namespace talnenia.Controller
{
    public class AboutInfo
    {
        public String SerialNumber { get; set; }
        /// <summary>
        /// Expiry is held both as a ticks string and as a display string, and nothing here keeps
        /// the two in step.
        /// </summary>
        public String ExpiryDateTicks { get; set; }
        public String ExpiryDate { get; set; }
        public String TimeRemaining { get; set; }
        public String ServiceStatus { get; set; }
        public Boolean IsOngoing { get; set; }


    }
}
