using System.Management;
using System.ServiceProcess;

namespace talnenia.Common
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Sets the start mode through WMI's Win32_Service.ChangeStartMode. The WMI mode names
        /// (Boot, System, Automatic, Manual, Disabled) are those of ServiceStartMode. Windows only.
        /// </summary>
        public static void ChangeStartMode(ServiceController serviceController, ServiceStartMode mode)
        {
            using (var service = new ManagementObject(new ManagementPath("Win32_Service.Name='" + serviceController.ServiceName + "'")))
            {
                service.InvokeMethod("ChangeStartMode", new object[] { mode.ToString() });
            }
        }
    }
}
