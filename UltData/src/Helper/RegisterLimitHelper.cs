/*
 * Decides whether another device or iCloud account is allowed under the limit reported by
 * ComRegisterHelper, and counts OCR trial uses in HKEY_LOCAL_MACHINE. For iTunes recovery and for
 * iCloud accounts, each new identifier gets the next ordinal under a key for the current user id
 * and is compared with the limit. Other recovery modes ask ComRegisterHelper directly.
 * GetIsNetworkError exposes the network flag left by the latest device check.
 */
using CommonRegister;
using CommonRegister.Models;
using Microsoft.Win32;
using System;
using System.IO;
using TS.Common.Helper;
using UltData.Enum;
using UltData.ViewModels;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.Helper
{
    public class RegisterLimitHelper
    {
        /// <summary>
        /// Shared static state: reset at the start of each isRegDeviceLimit call and set only by
        /// the remote check, so it reflects just the latest call.
        /// </summary>
        private static bool isNetworkError = false;

        public static bool GetIsNetworkError()
        {
            return isNetworkError;
        }

        /// <summary>
        /// Returns true when the device is allowed, and false when it is over the limit or the
        /// limit cannot be read. iCloud mode checks the account name instead of the ECID, iTunes
        /// mode uses the local registry count, and every other mode asks ComRegisterHelper.
        /// </summary>
        public static bool isRegDeviceLimit(string ecid)
        {
            isNetworkError = false;
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                string account = iCloudDataSelectVM.Instance.UserName;
                return iCloudAccountCheckLimit(account);
            }
            else if (MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.FromiTunes)
            {
                bool isLimit = ComRegisterHelper.IsExceedDeviceLimit(new string[] { ecid }, out isNetworkError);
                LogHelper.WriteLog(string.Format("IsExceedDeviceLimit:{0}, networkError is {1}", !isLimit, isNetworkError));
                // IsExceedDeviceLimit's result is inverted so that true keeps meaning allowed.
                return !isLimit;
            }
            int limitNum = ComRegisterHelper.GetDeviceLimitNum();
            // This code treats -255 as a failed lookup and -1 as no limit; both return before the
            // registry is touched.
            if (limitNum == -255)
            {
                LogHelper.WriteLog("GetDeviceLimitNum fail");
                return false;
            }
            else if (limitNum == -1)          //不限制
            {
                return true;
            }
            int curDeviceNum = -1;
            string userId = ComRegisterHelper.GetRegUserIdStr();
            // Exceptions from CreateSubKey, which needs write access to HKEY_LOCAL_MACHINE, are
            // not caught here and reach the caller.
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Peldabex\\UltData\\iTunes\\" + userId);
            if (key != null)
            {
                string[] keyNames = key.GetValueNames();
                foreach (string item in keyNames)
                {
                    // Each known device is a value named by its ECID that holds the ordinal it was
                    // given; the cast assumes a DWORD value.
                    if (item.Equals(ecid, StringComparison.CurrentCultureIgnoreCase))
                    {
                        curDeviceNum = (int)key.GetValue(ecid);
                        break;
                    }
                }
                if (curDeviceNum == -1)
                {
                    // A new device gets the next ordinal, so with two ECIDs stored a third one
                    // gets 3. The ordinal is written even when it exceeds the limit, so the same
                    // device keeps its number on later calls.
                    curDeviceNum = keyNames.Length + 1;
                    key.SetValue(ecid, curDeviceNum, RegistryValueKind.DWord);
                }

                key.Close();
            }
            LogHelper.WriteLog(String.Format("isRegDevicestrregcurNum:{0}>{1}", curDeviceNum, limitNum));
            // A limit of 0 means unlimited, but it still passes through the registry step above,
            // so the device is recorded. With limit 2 and ordinal 3, the test 3 <= 2 fails and
            // false is returned.
            if (limitNum == 0)          //无限次
                return true;
            else if (curDeviceNum <= limitNum)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the same scheme as the iTunes branch, keyed by account name under a separate iCloud
        /// key, so accounts and devices are counted apart. Here -255 returns false without logging.
        /// </summary>
        public static bool iCloudAccountCheckLimit(string account)
        {
            int limitNum = ComRegisterHelper.GetDeviceLimitNum();
            if (limitNum == -255)
                return false;
            else if (limitNum == -1)          //不限制
                return true;
            int curDeviceNum = -1;
            string userId = ComRegisterHelper.GetRegUserIdStr();
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Peldabex\\UltData\\iCloud\\" + userId);
            if (key != null)
            {
                string[] keyNames = key.GetValueNames();
                foreach (string item in keyNames)
                {
                    if (item.Equals(account, StringComparison.CurrentCultureIgnoreCase))
                    {
                        curDeviceNum = (int)key.GetValue(account);
                        break;
                    }
                }
                if (curDeviceNum == -1)
                {
                    curDeviceNum = keyNames.Length + 1;
                    key.SetValue(account, curDeviceNum, RegistryValueKind.DWord);
                }
                key.Close();
            }
            if (limitNum == 0)          //无限次
                return true;
            else if (curDeviceNum <= limitNum)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the count stored before this call and increments it only while it is below
        /// maxNum. With maxNum 3 and a stored 2, it returns 2 and writes 3; the next call returns 3
        /// and writes nothing. A missing key gives 0.
        /// </summary>
        public static int GetOcrTrialNum(int maxNum)
        {
            int cnt = 0;
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "register.json");
            string brand = "", product = "";
            // The brand and product from register.json in the application folder choose the
            // registry path; built-in names are used when the file or its fields are absent.
            var productInfo = ObjSerializer.JsonFileToObject<ProductInfo>(filePath);
            brand = productInfo?.Brand ?? "Peldabex";
            product = productInfo?.Product ?? "UltData";
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + brand + "\\" + product + "\\OCR");
            LogHelper.WriteLog("GetOcrTrialNum 1");
            if (key != null)
            {
                LogHelper.WriteLog("GetOcrTrialNum 2");
                // A missing value reads as 0, and a stored value must be a DWORD for this cast.
                cnt = (int)key.GetValue("TrialNum", 0);
                LogHelper.WriteLog($"GetOcrTrialNum 3, {cnt}");
                if (cnt < maxNum)
                {
                    key.SetValue("TrialNum", cnt + 1, RegistryValueKind.DWord);
                    LogHelper.WriteLog("GetOcrTrialNum 4");
                }
                key.Close();
            }
            LogHelper.WriteLog($"GetOcrTrialNum 5, {cnt}");
            return cnt;
        }
    }
}
