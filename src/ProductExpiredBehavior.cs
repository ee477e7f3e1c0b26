/*
 * Turns two user settings off together or on together by storing flag text in UserSettingsTable,
 * then signals a named event so anything waiting on it can react. In both paths the settings are
 * written before the signal.
 */
using System.Threading;
using talnenia.Controller.SQLite;

namespace talnenia.Controller
    {
        public class ProductExpiredBehavior
        {
            public static void UpdateProduct()
            {
                UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable,UserDataTableColumns.SSEnableRealTimeProtectionIsChecked,bool.FalseString, true);
                UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable, UserDataTableColumns.SSAutoDownloadDefs, bool.FalseString, true);
                SetSSTrayRTPEvent();
            }

            public static void UpdateToPro()
            {
                UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable,UserDataTableColumns.SSEnableRealTimeProtectionIsChecked,bool.TrueString,true);
                UserDBController.Instance.InsertValue(ControllerTables.UserSettingsTable, UserDataTableColumns.SSAutoDownloadDefs, bool.TrueString, true);
                SetSSTrayRTPEvent();
            }

            public static void SetSSTrayRTPEvent()
            {
                // Creating a handle with a name that already exists opens that event rather than
                // making a new one. Because it is manual-reset, the event stays signaled for every
                // waiter after Set until something resets it.
                EventWaitHandle trayRTPEvent = new EventWaitHandle(false, EventResetMode.ManualReset, ControllerConstants.SSTrayRTPEvent);
                trayRTPEvent.Set();
            }
        }
    }
