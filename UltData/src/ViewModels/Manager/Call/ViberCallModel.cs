/*
 * Wraps one parsed Viber call record for display in a list, turning its raw fields into localized
 * text for the name, the call direction and the duration. The constructor stores the record at
 * once but fills the display properties later through the UI dispatcher, so they stay null until
 * that queued work runs. Of the properties here, only IsSelected raises a change notification.
 */
using AppService.VVM;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using UltData.Helper;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Call
{
    /// <summary>
    /// Viber通话记录
    /// </summary>
    public class ViberCallModel : ViewModelBase
    {
        public ViberCallModel(StructViberCallData data)
        {
            // Stored synchronously, so the raw record is available before the display fields are
            // filled.
            Data = data;
            // Posted with BeginInvoke, so the constructor returns before Name, Number, DateTime,
            // CallType and Duration are set.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                //未取到联系人名称， 添加无名称
                Name = string.IsNullOrEmpty(data.name) ? AppService.Component.Components.LanSer.GetString("ListView_CallHistory_NoName") : data.name;
                Number = data.phone_number;
                try
                {
                    // A call_time that cannot be parsed leaves DateTime at its default value,
                    // DateTime.MinValue.
                    DateTime = DateTime.Parse(data.call_time, CultureInfo.InvariantCulture);
                }
                catch (Exception) { }

                // flags 0 is treated as incoming and 1 as outgoing. Any other value leaves
                // CallType null, and with a zero duration it leaves Duration null too.
                var duration = data.duration;
                //Incoming
                if (data.flags == 0)
                {
                    CallType = AppService.Component.Components.LanSer.GetString("ListView_CallHistory_Incoming");
                    if (duration == 0)
                    {
                        // A zero-length incoming call is shown as missed, and a zero-length
                        // outgoing one as cancelled.
                        Duration = AppService.Component.Components.LanSer.GetString("ListView_CallHistory_Missed");
                    }
                }
                else if (data.flags == 1)
                {
                    CallType = AppService.Component.Components.LanSer.GetString("ListView_CallHistory_Outgoing");
                    if (duration == 0)
                    {
                        Duration = AppService.Component.Components.LanSer.GetString("ListView_CallHistory_Cancelled");
                    }
                }
                // A non-zero duration is always shown as formatted time, whatever the flags.
                if (duration != 0)
                {
                    Duration = TimeHelper.NumberToDuration(duration);
                }
            }));
            // Runs before the queued property work, so every record starts as not deleted.
            IsDeleted = false;
        }

        /// <summary>
        /// 数据内容
        /// </summary>
        public StructViberCallData Data { get; set; }
        /// <summary>
        /// 删除标识
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Raises a change notification so that a bound check box follows selection changes made by
        /// SelectAll and SelectData.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 设备端联系人姓名
        /// 解析获取不到时显示"无名称"
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 设备端联系人电话
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 通话时间
        /// </summary>
        public DateTime DateTime { get; set; }
        /// <summary>
        /// 类型Incoming Outgoing
        /// </summary>
        public string CallType { get; set; }
        /// <summary>
        /// 持续时间
        /// </summary>
        public string Duration { get; set; }
        private bool _isSelected = false;
    }
}
