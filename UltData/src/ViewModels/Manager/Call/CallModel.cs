/*
 * Turns one raw call record into display strings for a call-history list row. The data constructor
 * does all conversion inside a blocking dispatcher call on the application's UI thread, so every
 * property is set before the constructor returns. Only IsSelected raises change notification; the
 * other properties are set once and later changes would not reach bound views.
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using UltData.Helper;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Call
{
    public class CallModel : ViewModelBase
    {
        private bool _isSelected;

        public CallModel()
        {
        }

        public CallModel(StructCallData data)
        {
            this.Data = data;
            // Invoke waits for the lambda to finish, so callers on any thread get a fully
            // populated model.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.IsDeleted = data.is_deleted == 1 || data.tag.Equals("deleted");
                // Deleted records get "a" so an ascending sort on this string lists them before
                // the others.
                this.SortStr = this.IsDeleted ? "a" : "b";
                // Name falls back in order: both parts joined by a space, then either part alone,
                // then a localized placeholder that differs for deleted records.
                if (data.first.Length > 0 && data.last.Length > 0)
                {
                    this.Name = data.first + " " + data.last;
                }
                else if (data.first.Length > 0)
                {
                    this.Name = data.first;
                }
                else if (data.last.Length > 0)
                {
                    this.Name = data.last;
                }
                else
                {
                    this.Name = this.IsDeleted ? Components.LanSer.GetString("ListView_CallHistory_Unknown") : Components.LanSer.GetString("ListView_CallHistory_NoName");
                }
                this.Number = data.address;

                try
                {
                    // Invariant culture keeps parsing independent of the user's locale; an
                    // unparseable value leaves DateTime at its default.
                    this.DateTime = DateTime.Parse(data.datetime, DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception)
                {
                }
                int num = (int)data.duration;
                // Flags 0 or 4 read as incoming and 1, 5 or 9 as outgoing; any other flag leaves
                // CallType unset.
                if (data.flags == 4 || data.flags == 0)
                {
                    this.CallType = Components.LanSer.GetString("ListView_CallHistory_Incoming");
                    if (num == 0)
                    {
                        this.Duration = Components.LanSer.GetString("ListView_CallHistory_Missed");
                    }
                }
                else if (data.flags == 5 || data.flags == 9 || data.flags == 1)
                {
                    this.CallType = Components.LanSer.GetString("ListView_CallHistory_Outgoing");
                    if (num == 0)
                    {
                        this.Duration = Components.LanSer.GetString("ListView_CallHistory_Cancelled");
                    }
                }
                // A location containing the not-found marker is shown as blank.
                if (data.location.Contains("RecentsNumberLocationNotFound"))
                {
                    this.Location = string.Empty;
                }
                else
                {
                    this.Location = data.location;
                }

                // A nonzero duration replaces any label with formatted time, so missed or
                // cancelled appears only when num is 0.
                if (num != 0)
                {
                    this.Duration = TimeHelper.NumberToDuration(num);
                }
            }));
        }

        public StructCallData Data { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public string SortStr { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public DateTime DateTime { get; set; }

        public string CallType { get; set; }

        public string Location { get; set; }

        public string Duration { get; set; }
    }
}
