/*
 * Receives parsed device data for calculator history, calculator math notes, voicemail, Safari
 * history, Safari bookmarks and Viber calls, and loads it into the singleton view models that list
 * each kind. Calculator history arrives as one batch per call. Each of the other kinds arrives one
 * record per call and is tallied in a per-type counter field of the class. Every handler adds its
 * items to the target view model's Items and filter list, updates TypeDataCount on the matching
 * DataModel entry, sets filter counts, then calls UpdateMainCheckStatus. The voicemail, Safari and
 * Viber handlers do their work inside a synchronous Dispatcher.Invoke, while the two calculator
 * handlers run on the calling thread; on any error, every handler logs the input as JSON and
 * rethrows.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using AppService;
using TS.Document;
using TS.Foundation;
using AppService.Core;
using TS.Foundation.Data;
using TS.Foundation.Data.Backup;
using TS.Service.Core;
using UltData.Enum;
using UltDataLibs;
using UltDataLibs.DataAnalysis;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Call;
using DeviceProcessor.Utils;
using DeviceProcessor.Models;
using System.Windows.Threading;
using UltData.ViewModels.Manager.Voice;
using TS.MvvmLight;
using TS.Foundation.Message;
using TS.Foundation.Message.iTunesDecrypt;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : AppService.VVM.ViewModelBase, IProgressor,
        IHandle<iTunesBackupDecryptBeginMessage>,
        IHandle<iTunesBackupDecryptEndMessage>,
        IHandle<iTunesBackupDecryptProgressMessage>,
        IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Takes the whole calculator batch at once: it sets the Calculator type count to the batch
        /// size, converts each record to a CalculatorInfo, sorts the results newest first and
        /// appends them to CalculatorVM.
        /// </summary>
        internal void Wrap_eventAnalysisCalculator(object sender, StructCalculatorData data)
        {
            try
            {
                // The Calculator entry is matched by SwitchType; if DataTypeItems has no such
                // entry, the batch is skipped entirely and no list is touched.
                DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => object.Equals(UltData.Enum.DataManageType.Calculator, x.SwitchType));
                if (dataModel == null)
                {
                    return;
                }
                dataModel.TypeDataCount = data.CalculatorRecords.Count;
                data.CalculatorRecords.GroupBy(x =>
                {
                    DateTime dateTime = ToDateTime(x.CreateTime).Date;
                    return dateTime;
                }
                ).Select((IGrouping<DateTime, StructCalculatorRecord> x) => (from o in x
                                                                             select o)
                                                                             ).ToList();
                // Each CreateTime string goes through ToDateTime, so one unparseable timestamp
                // throws out of this loop before anything reaches CalculatorVM, leaving its lists
                // unchanged for the whole batch.
                List<CalculatorInfo> calculatorInfos = new List<CalculatorInfo>();
                foreach (StructCalculatorRecord calculatorRecord in data.CalculatorRecords)
                {
                    calculatorInfos.Add(new CalculatorInfo()
                    {
                        ResultValue = calculatorRecord.ResultValue,
                        Mode = calculatorRecord.Mode,
                        InputValue = calculatorRecord.InputValue,
                        CreateTime = ToDateTime(calculatorRecord.CreateTime),
                        InputUnit = calculatorRecord.InputUnit,
                        ResultUnit = calculatorRecord.ResultUnit
                    });
                }
                // Descending order puts the newest record first, for example 10:00 before 09:00 on
                // the same day; LINQ orderby is stable, so records with equal times keep their
                // input order.
                calculatorInfos =
                    (from x in calculatorInfos
                     orderby x.CreateTime descending
                     select x).ToList<CalculatorInfo>();
                // The same sorted list goes to both FilterList and Items, so the two collections
                // start out in the same order.
                CalculatorVM.Instance.FilterList.AddRange(calculatorInfos);
                CalculatorVM.Instance.Items.AddRange(calculatorInfos, -1);

                // Filters "0" and "2" both receive the full FilterList count; this handler sets no
                // count for filter "1".
                CalculatorVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = CalculatorVM.Instance.FilterList.Count;
                CalculatorVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = CalculatorVM.Instance.FilterList.Count;

                UpdateMainCheckStatus(UltData.Enum.DataManageType.Calculator);
            }
            catch (Exception e)
            {
                // The full input is written to the log before the error entry so the failing batch
                // can be inspected; the exception is then rethrown to the caller.
                Logger.Info(JsonUtil.ToJson(data));
                Logger.Error("Wrap_eventAnalysisCalculator", e);
                throw e;
            }
        }
        /// <summary>
        /// First tries Convert.ToDateTime, which follows the current culture. If that throws, it
        /// falls back to an exact invariant-culture parse of month-day-year with a 24-hour time. If
        /// both fail, the exception from the first attempt is rethrown, not a fallback error.
        /// </summary>
        private DateTime ToDateTime(string timeStr)
        {
            try
            {
                return Convert.ToDateTime(timeStr);
            }
            catch (Exception e)
            {
                if (DateTime.TryParseExact(timeStr, "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
                {
                    return dateTime;
                }
                else
                {
                    throw e;
                }
            }
        }
        
        /// <summary>
        /// Handles one math note per call. The note is kept only when a CalculatorMathNotes entry
        /// exists in DataTypeItems; otherwise it is dropped and the counter does not change.
        /// </summary>
        internal void Wrap_eventAnalysisCalculatorMathNotes(object sender, StructNoteData data)
        {
            try
            {
                DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => object.Equals(UltData.Enum.DataManageType.CalculatorMathNotes, x.SwitchType));
                if (dataModel != null)
                {
                    // The counter persists across calls, so TypeDataCount and filter "0" show the
                    // running total; after the third note both read 3.
                    countCalculatorMathNotes = countCalculatorMathNotes + 1;
                    NoteModel noteModel = new NoteModel(data);
                    CalculatorMathNotesVM.Instance.Items.Add(noteModel);
                    CalculatorMathNotesVM.Instance.NoteFilterList.Add(noteModel);

                    dataModel.TypeDataCount = countCalculatorMathNotes;

                    CalculatorMathNotesVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => { return x.FilterType == "0"; })
                            .FilterCount = countCalculatorMathNotes;

                    // Filters "1" and "2" are recounted over all Items on every call, splitting
                    // them by IsDeleted. For example, 3 notes with one deleted give 1 and 2, and
                    // the cost grows with the number of notes already loaded.
                    CalculatorMathNotesVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => { return x.FilterType == "1"; })
                            .FilterCount = (from x in CalculatorMathNotesVM.Instance.Items
                                            where x.IsDeleted
                                            select x).Count<NoteModel>();
                    CalculatorMathNotesVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => { return x.FilterType == "2"; })
                           .FilterCount = (from x in CalculatorMathNotesVM.Instance.Items
                                           where !x.IsDeleted
                                           select x).Count<NoteModel>();

                    UpdateMainCheckStatus(UltData.Enum.DataManageType.CalculatorMathNotes);
                }
            }
            catch (Exception e)
            {
                Logger.Info(JsonUtil.ToJson(data));
                Logger.Error("Wrap_eventAnalysisCalculatorMathNotes", e);
                throw e;
            }
        }

        /// <summary>
        /// The body runs through Dispatcher.Invoke at Background priority, so the UI-bound
        /// collections change on the dispatcher thread and the caller waits until the update
        /// finishes. Unlike the math-note handler, the voicemail is added even when no Voicemails
        /// entry exists; only the type count update is skipped.
        /// </summary>
        public void Wrap_eventAnalysisVoiceMail(object sender, StructVoiceMailData data)

        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(() =>
            {
                try
                {
                    countVoiceMail++;
                    VoiceMailModel voiceMailModel = new VoiceMailModel(data);
                    VoiceMailVM.Instance.Items.Add(voiceMailModel);
                    VoiceMailVM.Instance.VoiceMailFilterList.Add(voiceMailModel);
                    // This entry is matched by its BackupOptionType DataType rather than by
                    // SwitchType.
                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.Voicemails);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countVoiceMail;
                    }
                    VoiceMailVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "0").FilterCount = countVoiceMail;
                    VoiceMailVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "1").FilterCount = VoiceMailVM.Instance.Items.Count(x => x.IsDeleted);
                    VoiceMailVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "2").FilterCount = VoiceMailVM.Instance.Items.Count(x => !x.IsDeleted);

                    UpdateMainCheckStatus(UltData.Enum.DataManageType.Voicemails);
                }
                catch (Exception e)
                {
                    // An exception rethrown inside the delegate leaves Dispatcher.Invoke and
                    // reaches the caller of this handler.
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisVoiceMail", e);
                    throw e;
                }
            }));
        }

        /// <summary>
        /// Uses the same pattern as the voicemail handler, with one Safari history record per call
        /// and the running total kept in its own counter.
        /// </summary>
        public void Wrap_eventAnalysisSafariHistory(object sender, StructSafariHistoryData data)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(() =>
            {
                try
                {
                    countSafariHistory++;
                    SafariHistoryModel safariHistoryModel = new SafariHistoryModel(data);
                    SafariHistoryVM.Instance.Items.Add(safariHistoryModel);
                    SafariHistoryVM.Instance.SafariHistoryFilterList.Add(safariHistoryModel);
                    // Looked up by BackupOptionType.SafariHistory; when no entry is found the item
                    // is still listed, but no type count is shown for it.
                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.SafariHistory);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countSafariHistory;
                    }
                    SafariHistoryVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "0").FilterCount = countSafariHistory;
                    // Deleted and not-deleted counts are recomputed across the whole Items
                    // collection each time, so the two always add up to the current item count.
                    SafariHistoryVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "1").FilterCount = SafariHistoryVM.Instance.Items.Where(x => x.IsDeleted).Count();
                    SafariHistoryVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "2").FilterCount = SafariHistoryVM.Instance.Items.Where(x => !x.IsDeleted).Count();

                    UpdateMainCheckStatus(UltData.Enum.DataManageType.SafariHistory);
                }
                catch (Exception e)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisSafariHistory", e);
                    throw e;
                }
            }));
        }

        /// <summary>
        /// Uses the same pattern for one Safari bookmark per call; its DataModel is matched by
        /// BackupOptionType.Bookmarks.
        /// </summary>
        public void Wrap_eventAnalysisSafariBookmark(object sender, StructSafariBookmarkData data)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(() =>
            {
                try
                {
                    countSafariBookmark++;
                    SafariBookmarkModel safariBookmarkModel = new SafariBookmarkModel(data);
                    SafariBookmarkVM.Instance.Items.Add(safariBookmarkModel);
                    SafariBookmarkVM.Instance.SafariBookmarkFilterList.Add(safariBookmarkModel);

                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.Bookmarks);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countSafariBookmark;
                    }

                    // Filter "0" takes the bookmark counter, while "1" and "2" come from a fresh
                    // recount of Items split by IsDeleted.
                    SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "0").FilterCount = countSafariBookmark;
                    SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "1").FilterCount = SafariBookmarkVM.Instance.Items.Where(x => x.IsDeleted).Count();
                    SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "2").FilterCount = SafariBookmarkVM.Instance.Items.Where(x => !x.IsDeleted).Count();

                    UpdateMainCheckStatus(UltData.Enum.DataManageType.Bookmarks);
                }
                catch (Exception e)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisSafariBookmark", e);
                    throw e;
                }
            }));
        }

        /// <summary>
        /// Uses the same pattern for one Viber call record per call, added to ViberCallVM under the
        /// dispatcher.
        /// </summary>
        public void Wrap_eventAnalysisViberCall(object sender, StructViberCallData data)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(() =>
            {
                try
                {
                    countViberCall++;
                    ViberCallModel viberCallModel = new ViberCallModel(data);
                    ViberCallVM.Instance.Items.Add(viberCallModel);
                    ViberCallVM.Instance.ViberCallFilterList.Add(viberCallModel);

                    // Viber calls are looked up in ThreePartDataTypeItems by SwitchType, not in
                    // DataTypeItems like the other kinds.
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.ViberCall);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countViberCall;
                    }

                    ViberCallVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "0").FilterCount = countViberCall;
                    ViberCallVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "1").FilterCount = ViberCallVM.Instance.Items.Where(x => x.IsDeleted).Count();
                    ViberCallVM.Instance.FiltersItems.FirstOrDefault<FilterModel>(x => x.FilterType == "2").FilterCount = ViberCallVM.Instance.Items.Where(x => !x.IsDeleted).Count();

                    // The main check state is refreshed for ViberCall after its lists and counts
                    // have been updated.
                    UpdateMainCheckStatus(UltData.Enum.DataManageType.ViberCall);
                }
                catch (Exception e)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisViberCall", e);
                    throw e;
                }
            }));
        }
    }
}
