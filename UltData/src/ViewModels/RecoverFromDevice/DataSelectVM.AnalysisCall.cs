/*
 * Turns each call record reported by call-history analysis into list entries for the call-history
 * view and, for FaceTime records, the FaceTime view, then refreshes the counters those views show.
 * All work runs on the UI thread and builds on running fields such as countCallHistory and
 * countFaceTime, which grow with every record. Each record first adds its models and number
 * filters, then recomputes the filter counts over the full item lists.
 */
namespace UltData.ViewModels.RecoverFromDevice
{
    using AppService;
    using AppService.Component;
    using AppService.VVM;
    using DeviceProcessor.Utils;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Threading;
    using TS.Foundation;
    using AppService.Core;
    using TS.Foundation.Data.Backup;
    using TS.Foundation.Message;
    using TS.Foundation.Message.iTunesDecrypt;
    using TS.Service;
    using TS.Service.Core;
    using UltData.Base;
    using UltData.Enum;
    using UltData.ViewModels.Manager.Call;
    using UltData.ViewModels.Manager.Message;
    using UltData.ViewModels.Manager.Photos;
    using UltData.Views;
    using UltDataLibs.DataAnalysis;

    public partial class DataSelectVM : ViewModelBase, IProgressor, 
        IHandle<iTunesBackupDecryptBeginMessage>, 
        IHandle, 
        IHandle<iTunesBackupDecryptEndMessage>, 
        IHandle<iTunesBackupDecryptProgressMessage>, 
        IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Called once per analyzed record. The service_provider field decides FaceTime handling
        /// and the belong field feeds the per-number filters.
        /// </summary>
        public void Wrap_eventAnalysisCall(object sender, UltDataLibs.DataAnalysis.StructCallData data)
        {
            // Invoke blocks the analysis caller until this delegate finishes. Records are
            // therefore handled one at a time in arrival order, and the bound collections are
            // touched only on the dispatcher thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    bool isCallHisCount = false;
                    this.countCallHistory++;
                    // FaceTime entries reach the FaceTime view only when a FaceTime data type is
                    // offered. This check is made again for every record.
                    bool isCallData = DataManageVM.Instance.DataTypeItems.Count<DataModel>(x => x.SwitchType == DataManageType.FaceTime) > 0;
                    // A case-sensitive substring test. A FaceTime record has already been counted
                    // toward call history, and countFaceTime grows even when isCallData is false.
                    if (data.service_provider.Contains("FaceTime"))
                    {
                        this.countFaceTime++;
                        isCallHisCount = true;
                    }

                    var callModel = new CallModel(data);
                    CallVM.Instance.Items.Add(callModel);
                    CallVM.Instance.CallFilterList.Add(callModel);

                    #region 联系人关系处理
                    // A number filter is added once per distinct, non-empty belong value. The type
                    // 0 entry is the all-numbers item, and its label shows the distinct count:
                    // three records from two numbers give a label ending in (2).
                    if (!CallVM.Instance.NumberFiltersItems.Any(x => x.FiterStr.Equals(data.belong)) && (!string.IsNullOrEmpty(data.belong)))
                    {
                        this.countCallHisPhoneNumber++;
                        CallVM.Instance.NumberFiltersItems.Add(new NumberFilterModel { FiterType = "1", FiterStr = data.belong });

                        var itemFilter = CallVM.Instance.NumberFiltersItems.FirstOrDefault(x => x.FiterType == "0");
                        if (itemFilter != null)
                        {
                            itemFilter.FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") + $"({this.countCallHisPhoneNumber})";
                        }
                    }
                    #endregion

                    if (isCallHisCount && isCallData)
                    {
                        // A separate model instance keeps the FaceTime lists from sharing entries
                        // with the call lists.
                        CallModel newCallModel = new CallModel(data);
                        FaceTimeVM.Instance.Items.Add(newCallModel);
                        FaceTimeVM.Instance.FaceTimeFilterList.Add(newCallModel);
                        if (!FaceTimeVM.Instance.NumberFiltersItems.Any(x => x.FiterStr.Equals(data.belong)) && (!string.IsNullOrEmpty(data.belong)))
                        {
                            this.countFaceTimePhoneNumber++;
                            FaceTimeVM.Instance.NumberFiltersItems.Add(new NumberFilterModel { FiterType = "1", FiterStr = data.belong });

                            var itemFilter = FaceTimeVM.Instance.NumberFiltersItems.FirstOrDefault(x => x.FiterType == "0");
                            if (itemFilter != null)
                            {
                                itemFilter.FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") + $"({this.countFaceTimePhoneNumber})";
                            }
                        }
                    }

                    DataModel dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.CallHistory);
                    if (dataType != null)
                    {
                        dataType.TypeDataCount = this.countCallHistory;
                    }
                    // Filter types 0, 1 and 2 must exist, or FirstOrDefault yields null and the
                    // assignment throws into the catch block. Type 0 takes the running total,
                    // while types 1 and 2 recount deleted and kept items over the whole list: 5
                    // items with 2 deleted give 2 and 3.
                    CallVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = this.countCallHistory;
                    CallVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = (from x in CallVM.Instance.Items
                        where x.IsDeleted
                        select x).Count<CallModel>();
                    CallVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = (from x in CallVM.Instance.Items
                        where !x.IsDeleted
                        select x).Count<CallModel>();
                    // Called only after the call-history counts above are set.
                    UpdateMainCheckStatus(DataManageType.CallHistory);
                    // Repeats the call-history updates with the FaceTime list and counter, only
                    // for FaceTime records when the FaceTime type is offered.
                    if (isCallHisCount && isCallData)
                    {
                        DataModel model2 = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.FaceTime);
                        if (model2 != null)
                        {
                            model2.TypeDataCount = this.countFaceTime;
                        }
                        FaceTimeVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = this.countFaceTime;
                        FaceTimeVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = (from x in FaceTimeVM.Instance.Items
                            where x.IsDeleted
                            select x).Count<CallModel>();
                        FaceTimeVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = (from x in FaceTimeVM.Instance.Items
                            where !x.IsDeleted
                            select x).Count<CallModel>();
                        UpdateMainCheckStatus(DataManageType.FaceTime);
                    }
                }
                catch (Exception exception)
                {
                    // The failing record is logged as JSON before the error, then rethrown, so
                    // through Invoke it reaches the analysis caller.
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisCall", exception);
                    throw exception;
                }
            }));
        }
    }
}
