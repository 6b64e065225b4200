/*
 * Passes backup and restore progress from the device manager to an IMTypeVM view model. The
 * constructor subscribes three handlers, each detached and reattached so this instance holds one
 * copy of each. UnRegisterBackupAction removes them again. The begin event stores the destination
 * folder, backup progress only ever rises, and restore progress is copied as reported. The
 * IProgressor callbacks do nothing, and OnProgressCancelled always answers false.
 */
using AppService.Core;
using System;
using TS.Foundation.Message.Device;
using TS.Service.Core;
using UltData.ViewModels.Manager.IMBackRestore;

namespace UltData.Helper
{
    public class SocialAppBackupRetoreHelper : IProgressor
    {
        private TS.Service.ManagerEncaps.DeviceManager _deviceMgr = null;
        private IMTypeVM dataContext;

        public SocialAppBackupRetoreHelper(IMTypeVM vm)
        {
            dataContext = vm;
            if (_deviceMgr == null)
            {
                _deviceMgr = Singleton<Manager.DeviceManager>.GetInstance().GetDeviceMgr();
            }
            _deviceMgr.ActionBackupBegin -= new Action<object>(Action_BackBegin);
            _deviceMgr.ActionBackupBegin += new Action<object>(Action_BackBegin);

            _deviceMgr.ActionBackupProgressChanged -= new Action<object>(Action_BackUpProgressChanged);
            _deviceMgr.ActionBackupProgressChanged += new Action<object>(Action_BackUpProgressChanged);

            _deviceMgr.ActionRestoreProgressChanged -= new Action<object>(Action_ResotoreProgressChanged);
            _deviceMgr.ActionRestoreProgressChanged += new Action<object>(Action_ResotoreProgressChanged);
        }

        private void Action_ResotoreProgressChanged(object obj)
        {
            var msg = obj as DeviceRestoreProgressMessage;

            // Restore progress is assigned without comparison, so a lower value does replace a
            // higher one.
            dataContext.RestorePercent = msg.ProgressValue;
        }

        public void UnRegisterBackupAction()
        {
            if (_deviceMgr != null)
            {
                _deviceMgr.ActionBackupBegin -= new Action<object>(Action_BackBegin);
                _deviceMgr.ActionBackupProgressChanged -= new Action<object>(Action_BackUpProgressChanged);
                _deviceMgr.ActionRestoreProgressChanged -= new Action<object>(Action_ResotoreProgressChanged);
            }
        }

        private void Action_BackBegin(Object obj)
        {
            DeviceBackupBeginMessage msg = obj as DeviceBackupBeginMessage;
            if (null != dataContext)
            {
                dataContext.BeginBackFoleder = msg.Folder;
            }
        }

        private void Action_BackUpProgressChanged(Object obj)
        {
            var msg = obj as DeviceBackingUpProgressMessage;
            // Only a rise is applied, which keeps the shown backup percentage from going back.
            // Each rise first calls KillBackupTimer on the view model, then stores the new value.
            if (msg.Progress > dataContext.BackUpPercent)
            {
                dataContext.KillBackupTimer();
                dataContext.BackUpPercent = msg.Progress;
            }

        }

        public bool OnProgressCancelled()
        {
            return false;
        }

        public void OnProgressCompleted(object obj)
        {
        }

        public void OnProgressFailured(int iError, object obj)
        {
        }

        public void OnProgressStarted(object obj)
        {
        }

        public void OnProgressSucceed(object obj)
        {
        }

        public void OnProgressUpdated(double dblProgress, ProgressMsgArgs args)
        {
        }
    }
}
