/*
 * Process-wide singleton for analytics bookkeeping. It holds label constants, settable flags and
 * strings describing where the user has been, and several once-only checks. Each check records its
 * key on the first call and answers whether a report should go out. The key is a plain string, a
 * serial number, a serial number plus the current device model, or a serial number plus the
 * current user email. The maps and the list only grow for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AppService.Core;
using UltData.Helper;

namespace UltData.Manager
{
    public class GALabel
    {
        public const string Label1 = "Label1";
        public const string Label2 = "Label2";
        public const string PremiumLabel = "Premium";
        public const string ItunesLabel = "iTunes";
        public const string SystemRepairLabel = "SystemRepair";
        public const string iCloudLabel = "iCloud";

        /// <summary>
        /// Serial numbers for SendGAOnlyOnce beside the literal ones other callers pass.
        /// </summary>
        public static class AllCoreFunCount
        {
            /// <summary>
            /// Used as a SendGAOnlyOnce key, so it shares one slot with any caller that passes the
            /// literal 100.
            /// </summary>
            public const int SendConnectSuccess = 100;
        }

        private static GALabel gALabel;
        private static readonly object _lock = new object();
        /// <summary>
        /// Only the presence of a key matters to SendGAOnlyOnce; the stored bool is never read.
        /// </summary>
        private Dictionary<int, bool> mapSendGA = new Dictionary<int, bool>();
        /// <summary>
        /// Maps each serial number to the device model strings already reported for it.
        /// </summary>
        private Dictionary<int, ArrayList> mapHistoryDevice = new Dictionary<int, ArrayList>();
        /// <summary>
        /// Maps each serial number to the user email strings already reported for it; "" stands for
        /// no email.
        /// </summary>
        private Dictionary<int, ArrayList> mapBeforeEmail = new Dictionary<int, ArrayList>();
        /// <summary>
        /// Holds the strings already passed to ManyLabelSendOnceGA; Find scans the list linearly.
        /// </summary>
        private LinkedList<string> linkedList = new LinkedList<string>();

        private bool isHasDevice;
        private bool isEnterModePage;
        private bool isUserClickIMBackupRestore;
        private bool isExitSendGA;
        private string strActionBeforeEnterDeviceNoRecognize;
        private string strAppFunctionSelect;
        private string strUserClickPage;
        private string strWhereUserClickViewButton;
        private string strEntryForViewBackupHistory;
        private string strUserEntryFunctionalModules;

        /// <summary>
        /// 只能发一条的GA
        /// </summary>
        /// <param name="str"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public bool ManyLabelSendOnceGA(string str,bool condition)
        {
            // 没有存在
            if (linkedList.Find(str) == null)
            {
                // First time this string is seen: remember it and allow the report, whatever the
                // condition is.
                linkedList.AddLast(str);
                return true;
            }
            else
            {
               // Repeat sighting: the caller's condition decides, so ("X", false) returns true on
               // the first call and false on every later one.
               if(condition)
                    return true;
                else
                    return false;
            }
        }


        /// <summary>
        /// The properties below only store and return values; other code shares them through the
        /// singleton.
        /// </summary>
        public bool HasDevice
        {
            get { return isHasDevice; }
            set { isHasDevice = value; }
        }

        public string ActionBeforeEnterDeviceNoRecognize
        {
            get { return strActionBeforeEnterDeviceNoRecognize; }
            set { strActionBeforeEnterDeviceNoRecognize = value; }
        }

        public bool IsEnterModePage
        {
            get { return isEnterModePage; }
            set { isEnterModePage = value; }
        }

        public string AppFunctionSelect
        {
            get { return strAppFunctionSelect; }
            set { strAppFunctionSelect = value; }
        }

        public string UserClickPage
        {
            get { return strUserClickPage; }
            set { strUserClickPage = value; }
        }

        public bool IsUserClickIMBackupRestore
        {
            get { return isUserClickIMBackupRestore; }
            set { isUserClickIMBackupRestore = value; }
        }

        public string ClickViewButton
        {
            get { return strWhereUserClickViewButton; }
            set { strWhereUserClickViewButton = value; }
        }

        public string ViewBackupHistoryEntry
        {
            get { return strEntryForViewBackupHistory; }
            set { strEntryForViewBackupHistory = value; }
        }
        
        public string UserEntryFunctionalModules
        {
            get { return strUserEntryFunctionalModules; }
            set { strUserEntryFunctionalModules = value; }
        }

        public bool CanSendGA
        {
            get
            {
                // One-shot read: after CanSendGA is set to true, the first get returns true and
                // clears the flag, so the next get returns false until the flag is set again.
                if (isExitSendGA)
                {
                    isExitSendGA = false;
                    return true;
                }
                else
                {
                    return isExitSendGA;
                }
            }
            set { isExitSendGA = value; }
        }

        public bool SendGAOnlyOnce(int serialNumber)
        {
            // Example: the first call with 7 finds no key and returns true; the write then adds
            // key 7, so every later call with 7 returns false.
            bool flag = !mapSendGA.ContainsKey(serialNumber);
            mapSendGA[serialNumber] = !mapSendGA.ContainsKey(serialNumber);
            return flag;
        }

        public bool SendGANoHistoryDevice(int serialNumber)
        {
            // Reports once per serial number and device model: a model already in that serial
            // number's list returns false, while a new model is added and returns true.
            string strModel = Singleton<DeviceManager>.GetInstance().GetCurDeviceModel(3);
            if (mapHistoryDevice.ContainsKey(serialNumber))
            {
                foreach (string model in mapHistoryDevice[serialNumber])
                {
                    if (model.Equals(strModel))
                    {
                        return false;
                    }
                }

                // 历史列表中不存在模型记录则发送GA
                mapHistoryDevice[serialNumber].Add(strModel);
            }
            else
            {
                // First call for this serial number: start its list with the current model and
                // allow the report.
                ArrayList array = new ArrayList();
                array.Add(strModel);
                mapHistoryDevice.Add(serialNumber, array);
            }

            return true;
        }

        public bool SendGANoSameUser(int serialNumber)
        {
            // 记录当前用户字符串
            string strEmail = ComRegisterHelper.GetUserEmail();
            // A missing email becomes "", so all calls without an email share one entry.
            if (string.IsNullOrEmpty(strEmail))
            {
                strEmail = "";
            }

            // Same pattern as SendGANoHistoryDevice, keyed by email instead of device model.
            if (mapBeforeEmail.ContainsKey(serialNumber))
            {
                foreach (string email in mapBeforeEmail[serialNumber])
                {
                    if (email.Equals(strEmail))
                    {
                        return false;
                    }
                }

                mapBeforeEmail[serialNumber].Add(strEmail);
            }
            else
            {
                ArrayList array = new ArrayList();
                array.Add(strEmail);
                mapBeforeEmail.Add(serialNumber, array);
            }

            return true;
        }

        public static GALabel GetInstance()
        {
            // Double-checked locking: the lock is taken only while no instance exists, and the
            // second null check inside it stops two threads that both passed the first check from
            // creating two instances.
            if (gALabel == null)
            {
                lock (_lock)
                {
                    if (gALabel == null)
                    {
                        gALabel = new GALabel();
                    }
                }
            }

            return gALabel;
        }

    }
}
