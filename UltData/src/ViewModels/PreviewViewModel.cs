/*
 * Backs a preview window over a list of recoverable items. It keeps the selection totals (count,
 * summed size, tri-state "all" flag) up to date and exports the selected items to the PC. iCloud
 * items are handed straight to ICloudDataHelper. All other items must pass a registration and
 * device-limit gate, a folder picker and a path/space check. They are then copied one by one on a
 * background task into a timestamped folder while a progress box is updated, and the result is
 * shown on the UI thread. The worker task and the progress box's close guard share _isStopRecv and
 * _isRecoverFinish, which InitData resets before each run. The constructor subscribes to a
 * messenger token and two events, which Close removes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AppService.Component.Data;
using TS.ControlLibV2.Commands;
using TS.MvvmLight.Command;
using TS.ControlLibV2.Controls;
using AppService.VVM;
using TS.Common.Helper;
using TS.MvvmLight.Messaging;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model.iCloud;
using UltData.ViewModels.FormatConvert;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.Views.Manager.Photo;
using UltData.Themes.Controls;
using AppService.Component;
using AppService.Core;
using AccountCenterV3.Services;
using AccountCenterV3.Services.Interfaces;
using TS.Foundation.Data.Device;
using CommonRegister.Helpers;
using UltData.Dialogs;
using TSCommon;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace UltData.ViewModels
{
	public class PreviewViewModel : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Set from feature access and, outside FormatConvert, from the device-limit check. The
		/// constructor, the registration-success handler and the entitlements handler recompute it.
		/// </summary>
		public bool IsRegistered
		{
			get
			{
				return this._isRegistered;
			}
			set
			{
				if (this._isRegistered == value)
				{
					return;
				}
				this._isRegistered = value;
				base.OnPropertyChanged("IsRegistered");
			}
		}

		/// <summary>
		/// True when at least one item is selected. FrushStatus recomputes it.
		/// </summary>
		public bool IsSaveChecked
		{
			get
			{
				return this._isSaveChecked;
			}
			set
			{
				if (this._isSaveChecked == value)
				{
					return;
				}
				this._isSaveChecked = value;
				base.OnPropertyChanged("IsSaveChecked");
			}
		}

		public IPreview File
		{
			get
			{
				return this._file;
			}
			set
			{
				if (object.ReferenceEquals(this._files, value))
				{
					return;
				}
				this._file = value;
				base.OnPropertyChanged("File");
			}
		}

		public BindableCollection<IPreview> Files
		{
			get
			{
				return this._files;
			}
			set
			{
				if (this._files == value)
				{
					return;
				}
				this._files = value;
				base.OnPropertyChanged("Files");
			}
		}

		/// <summary>
		/// Tri-state selection summary: true when all items are selected, false when none are (or
		/// the list is empty), null when mixed. AllChecked reads it after the view toggles it.
		/// </summary>
		public bool? IsAllChecked
		{
			get
			{
				return this._isAllChecked;
			}
			set
			{
				if (this._isAllChecked == value)
				{
					return;
				}
				this._isAllChecked = value;
				base.OnPropertyChanged("IsAllChecked");
			}
		}

		/// <summary>
		/// Count of selected items, recomputed by FrushStatus.
		/// </summary>
		public int CheckedNum
		{
			get
			{
				return this._checkedNum;
			}
			set
			{
				if (this._checkedNum == value)
				{
					return;
				}
				this._checkedNum = value;
				base.OnPropertyChanged("CheckedNum");
			}
		}

		/// <summary>
		/// Sum of FileSize over the selected items. For example, two selected items of 1,000 and
		/// 2,500 bytes give 3,500. It is also used as the size label in the save analytics events.
		/// </summary>
		public long CheckedSize
		{
			get
			{
				return this._checkedSize;
			}
			set
			{
				if (this._checkedSize == value)
				{
					return;
				}
				this._checkedSize = value;
				base.OnPropertyChanged("CheckedSize");
			}
		}

		/// <summary>
		/// Each read of the property builds a new RelayCommand.
		/// </summary>
		public RelayCommand BuyRegisterCmd
		{
			get
			{
				return new RelayCommand(new Action(this.BuyRegister), null);
			}
		}

		/// <summary>
		/// Starts the account-center poll and sends two analytics events: the preview unlock click,
		/// then the purchase-page show with labels also stored on GAHelper. It then opens the
		/// upgrade dialog modelessly, owned by the preview window.
		/// </summary>
		private void BuyRegister()
		{
			ComRegisterHelper.StartAccountCenterPoll();
			CoreFunc allCoreFuncSource = GAHelper.GetAllCoreFuncSource();
			SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource, null, 0, GACategory.Preview, GAction.Click_Unlock, new Dictionary<string, string>
			{
				{
					"Label1",
					GAHelper.PreFileName
				},
				{
					"Label2",
					GAHelper.PreFileType
				},
				{
					"Label3",
					GAHelper.PreFileExten
				}
			}, null);
			GAHelper.Click_Buy_Label1 = "Upgrade";
			GAHelper.Click_Buy_Label2 = "Upgrade_Preview_Unlock";
			SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>
			{
				{
					"Label1",
					"Upgrade"
				},
				{
					"Label2",
					"Upgrade_Preview_Unlock"
				}
			}, null);
			RegisterLimitDialog registerLimitDialog = new RegisterLimitDialog();
			registerLimitDialog.Owner = this._window;
			registerLimitDialog.LimitValue = "RecoverToDevice";
			registerLimitDialog._isClcikRecover = true;
			registerLimitDialog.GetShowUpgradeSource = ShowUpgradeSource.ClickUnlock;
			registerLimitDialog.GetShowPageSource = ShowUpgradePageSource.Preview;
			registerLimitDialog.Show();
		}

		public RelayCommand AllCheckedCmd
		{
			get
			{
				return new RelayCommand(new Action(this.AllChecked), null);
			}
		}

		/// <summary>
		/// Only an exact true selects everything. Both false and null (mixed) clear every item.
		/// FrushStatus then brings the counts and the tri-state flag back in line.
		/// </summary>
		private void AllChecked()
		{
			bool isSelected = object.Equals(true, this.IsAllChecked);
			foreach (IPreview preview in this.Files)
			{
				preview.IsSelected = isSelected;
			}
			this.FrushStatus();
		}

		public RelayCommand SaveCmd
		{
			get
			{
				return new RelayCommand(new Action(this.Save), null);
			}
		}

		/// <summary>
		/// Exports the selected items. An empty selection shows a message and returns before any
		/// analytics or gate runs.
		/// </summary>
		private void Save()
		{
			ComRegisterHelper.StartAccountCenterPoll();
			List<IPreview> files = (from x in this.Files
			where x.IsSelected
			select x).ToList<IPreview>();
			if (!files.Any<IPreview>())
			{
				OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_SelectData"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
				return;
			}
			CoreFunc allCoreFuncSource = GAHelper.GetAllCoreFuncSource();
			SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource, null, 0, GACategory.Preview, GAction.Click_Recover, new Dictionary<string, string>
			{
				{
					"Label1",
					(files != null) ? files.Count.ToString() : null
				},
				{
					"Label2",
					FileSizeHelper.GetFileSize(this.CheckedSize)
				}
			}, null);
			// Analytics go to the format-conversion category in that mode. Otherwise they go to
			// the recover-from-device category, and only when a data model is selected.
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FormatConvert)
			{
				SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource, null, 0, GACategory.FormatConversion, GAction.Click_Store, new Dictionary<string, string>
				{
					{
						"Label1",
						(files != null) ? files.Count.ToString() : null
					},
					{
						"Label2",
						FileSizeHelper.GetFileSize(this.CheckedSize)
					},
					{
						"Label3",
						"Preview"
					}
				}, null);
			}
			else if (DataManageVM.Instance.SelectedModel != null)
			{
				SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource, null, 0, GACategory.RecoverFromDevice, GAction.Click_RecoverToPC, new Dictionary<string, string>
				{
					{
						"Label1",
						string.Format("{0}({1});", DataManageVM.Instance.SelectedModel?.SwitchType.ToString(), files?.Count)
					},
					{
						"Label2",
						"PC"
					},
					{
						"Label3",
						iCloudListVM.Instance.IsScanLocalFileGA
					},
					{
						"Label4",
						"Preview"
					}
				}, null);
			}
			// In FormatConvert the device-name slot becomes a localized conversion label, chosen
			// by the converter's function type. That name is later used as a folder segment and in
			// the path-length check.
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FormatConvert)
			{
				DataRecoverVM.Instance.strDeviceName = Components.LanSer.GetString((ConvertAddVM.Instance.functionType == 0) ? "text1030_heic2jpg" : "text1030_epub2pdf");
			}
			// iCloud items skip the registration, folder and path checks here. Each selected item
			// is cast to DiskFile, and its size is added to the total passed along. Any exception
			// is logged and the method ends.
			if (this._isiCloud)
			{
				try
				{
					long num = 0L;
					List<DiskFile> list = new List<DiskFile>();
					foreach (IPreview preview in (from x in this.Files
					where x.IsSelected
					select x).ToList<IPreview>())
					{
						DiskFile item = (DiskFile)preview;
						num += preview.FileSize;
						list.Add(item);
					}
					ICloudDataHelper.RecoveryFiles(list, num, false, RecoveryType.Preview);
				}
				catch (Exception ex)
				{
					this._logger.Error("", ex);
				}
				return;
			}
			// The gates run in this order: registration, folder choice, then path validity. A
			// false from any of them aborts with no folder created and no progress box shown.
			if (!this.GetRegisterStates())
			{
				return;
			}
			if (!this.GetRevSelectPath())
			{
				return;
			}
			this._logger.Info("SelectPath End");
			if (!this.ChechPathValid())
			{
				return;
			}
			this._logger.Info("PathValid End");
			// Flags must be reset before the progress box appears, because its close guard reads
			// _isRecoverFinish and the worker reads _isStopRecv.
			this.InitData();
			ProgressBoxVM progressBoxVM = new ProgressBoxVM();
			// CanCloseProgressBox decides whether a close request on the box is honoured.
			string id = ProgressBox.Show(this._window, Components.LanSer.GetString("RecoverToPC_Exporting"), "", 100.0, new Func<bool>(this.CanCloseProgressBox), null, progressBoxVM);
			progressBoxVM.RecoverSucc = RecoverStatus.Recovering;
			DataRecoverVM.Instance.strDeviceName = DataRecoverVM.Instance.strDeviceName.Trim();
			// Start time used by ResoultRecover to report the duration in seconds.
			this._datetimeStartSave = DateTime.Now;
			string timeStamp = TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH.mm.ss");
			// Layout is RecoverPath\AppName\DeviceName\yyyy-MM-dd HH.mm.ss. It is stored in
			// FolderToOpen, which SingleToPc writes into and OpenRecoverPath opens.
			this.FolderToOpen = Path.Combine(new string[]
			{
				this.RecoverPath,
				Components.AppConfig.Name,
				DataRecoverVM.Instance.strDeviceName,
				timeStamp
			});
			// Creation errors are ignored here. If the folder is missing, the later copies throw
			// inside SingleToPc, are logged there and are not counted.
			try
			{
				Directory.CreateDirectory(this.FolderToOpen);
			}
			catch
			{
			}
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FormatConvert)
			{
				SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Trigger_Store, new Dictionary<string, string>
				{
					{
						"Label1",
						files.Count.ToString()
					},
					{
						"Label2",
						FileSizeHelper.GetFileSize(this.CheckedSize)
					},
					{
						"Label3",
						"Preview"
					}
				}, null);
			}
			// num2 is captured by both closures. The worker advances it with each success, and the
			// continuation reads the final count.
			int num2 = 0;
			int total = files.Count;
			// _isStopRecv is checked before each item, so a cancel takes effect between files.
			// Progress is successes over total: with 4 items of which 3 copied, the bar reads 75.
			Task.Run(delegate()
			{
				foreach (IPreview preview2 in files)
				{
					if (this._isStopRecv)
					{
						break;
					}
					num2 = this.SingleToPc(preview2, num2);
					ProgressBox.Update(id, (double)num2 * 100.0 / (double)total, Components.LanSer.GetString("RecoverToPC_Exporting"));
				}
			}).ContinueWith(delegate(Task a)
			{
				this._isRecoverFinish = true;
				Application.Current.Dispatcher.Invoke(delegate
				{
					this.ResoultRecover(id, progressBoxVM, total, num2);
				});
			});
		}

		public RelayCommand<object> SingleToPcCmd
		{
			get
			{
				return new RelayCommand<object>(new Action<object>(this.SingleToPc), null);
			}
		}

		/// <summary>
		/// Command handler that exports one item through the same registration, folder and path
		/// gates as Save, then reuses the counting overload with a total of 1.
		/// </summary>
		private void SingleToPc(object obj)
		{
			ComRegisterHelper.StartAccountCenterPoll();
			IPreview preview = (IPreview)obj;
			if (preview == null)
			{
				return;
			}
			CoreFunc allCoreFuncSource = GAHelper.GetAllCoreFuncSource();
			SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(allCoreFuncSource, null, 0, GACategory.Preview, GAction.Click_Recover, new Dictionary<string, string>
			{
				{
					"Label1",
					"1"
				},
				{
					"Label2",
					FileSizeHelper.GetFileSize(this.CheckedSize)
				}
			}, null);
			if (!this.GetRegisterStates())
			{
				return;
			}
			if (!this.GetRevSelectPath())
			{
				return;
			}
			if (!this.ChechPathValid())
			{
				return;
			}
			ProgressBoxVM progressBoxVM = new ProgressBoxVM();
			string id = ProgressBox.Show(this._window, Components.LanSer.GetString("RecoverToPC_Exporting"), "", 100.0, new Func<bool>(this.CanCloseProgressBox), null, progressBoxVM);
			progressBoxVM.RecoverSucc = RecoverStatus.Recovering;
			DataRecoverVM.Instance.strDeviceName = DataRecoverVM.Instance.strDeviceName.Trim();
			string timeStamp = TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH.mm.ss");
			this.FolderToOpen = Path.Combine(new string[]
			{
				this.RecoverPath,
				Components.AppConfig.Name,
				DataRecoverVM.Instance.strDeviceName,
				timeStamp
			});
			try
			{
				Directory.CreateDirectory(this.FolderToOpen);
			}
			catch
			{
			}
			// A single-item save always reports against a total of 1. InitData clears the flags
			// left from the last run.
			this.InitData();
			int num = 0;
			int total = 1;
			Task.Run(delegate()
			{
				if (!this._isStopRecv)
				{
					num = this.SingleToPc(preview, num);
					ProgressBox.Update(id, (double)num * 100.0 / (double)total, Components.LanSer.GetString("RecoverToPC_Exporting"));
				}
			}).ContinueWith(delegate(Task a)
			{
				this._isRecoverFinish = true;
				Application.Current.Dispatcher.Invoke(delegate
				{
					this.ResoultRecover(id, progressBoxVM, total, num);
				});
			});
		}

		/// <summary>
		/// Copies one item into FolderToOpen and returns num plus one only when the destination
		/// file exists afterwards. Otherwise it returns num unchanged. Items with an empty Path or
		/// FileName are skipped.
		/// </summary>
		private int SingleToPc(IPreview preview, int num)
		{
			if (string.IsNullOrEmpty(preview.Path) || string.IsNullOrEmpty(preview.FileName))
			{
				return num;
			}
			string text = preview.Path;
			string folderToOpen = this.FolderToOpen;
			// Default destination is the folder root, with invalid file-name characters replaced
			// by "_". Branches below may replace it.
			string text2 = DiskHelper.GenerateLoadFileName(Path.Combine(folderToOpen, FilePathHelper.ReplaceInvalidChars(preview.FileName, "_")), 0);
			// Photos and videos (the camera roll's and attachments') are media items.
			if (object.Equals(FileType.MEDIA, preview.Type) || object.Equals(FileType.Video, preview.Type))
			{
				// Photo models go into a localized photo/video subfolder under the export folder.
				PhotoModel photoModel;
				if ((photoModel = (preview as PhotoModel)) != null)
				{
					string text3 = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_PhotoVideo"));
					Directory.CreateDirectory(text3);
					// In the iTunes, iCloud, Backup and History modes, the original file is used
					// if it exists, otherwise the alternate path.
					if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud || object.Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode) || object.Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode))
					{
						text = (System.IO.File.Exists(photoModel.Data.origin_file_path) ? photoModel.Data.origin_file_path : photoModel.Data.other_file_path);
						string text4 = photoModel.Data.name;
						// When neither source exists, the thumbnail is copied instead and the name
						// gets the thumbnail's extension. "IMG_1.HEIC" with a ".jpg" thumbnail
						// becomes "IMG_1.jpg". Because the split keeps only the text before the
						// first '.', "a.b.HEIC" becomes "a.jpg".
						if (!System.IO.File.Exists(text))
						{
							text = photoModel.Data.thumb_file_path;
							string extension = Path.GetExtension(text);
							text4 = text4.Split(new char[]
							{
								'.'
							})[0] + extension;
						}
						text2 = Path.Combine(text3, FilePathHelper.ReplaceInvalidChars(text4, "_"));
						try
						{
							text2 = DiskHelper.GenerateLoadFileName(text2, 0);
							System.IO.File.Copy(text, text2, true);
						}
						catch (Exception ex)
						{
							this._logger.Warn("PhotoVideo recover exception: " + ex.Message);
						}
						if (System.IO.File.Exists(text2))
						{
							num++;
						}
					}
					else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
					{
						// In FromDevice mode the device connection is checked before copying. If
						// it is gone, the item is not attempted.
						if (this.JudgeNoDevice())
						{
							return num;
						}
						text = photoModel.Data.origin_file_path;
						text2 = Path.Combine(text3, photoModel.Data.name);
						try
						{
							text2 = DiskHelper.GenerateLoadFileName(text2, 0);
							// A local original is copied directly. Otherwise the file is exported
							// from the device, and a non-zero code or a missing output falls back
							// to copying the thumbnail.
							if (System.IO.File.Exists(text))
							{
								System.IO.File.Copy(text, text2, true);
							}
							else
							{
								int num2 = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(text, text2);
								if (num2 != 0 || !System.IO.File.Exists(text2))
								{
									this._logger.Warn(string.Format("ExportFileFromDevice error:{0}", num2));
									if (System.IO.File.Exists(photoModel.Data.thumb_file_path))
									{
										System.IO.File.Copy(photoModel.Data.thumb_file_path, text2, true);
									}
								}
							}
						}
						catch (Exception ex2)
						{
							this._logger.Info("PhotoVideo recover exception: " + ex2.Message);
						}
						// A disconnect detected after the copy means the item is not counted, even
						// if a file was written. In any other recovery mode a PhotoModel is not
						// copied at all and num comes back unchanged.
						if (this.JudgeNoDevice())
						{
							return num;
						}
						if (System.IO.File.Exists(text2))
						{
							num++;
						}
					}
				}
				else
				{
					AttachVideoModel attachVideoModel;
					// Attachment videos are copied into the folder root, and only when their
					// source Path exists on disk.
					if ((attachVideoModel = (preview as AttachVideoModel)) != null)
					{
						try
						{
							if (System.IO.File.Exists(text))
							{
								text2 = DiskHelper.GenerateLoadFileName(Path.Combine(folderToOpen, FilePathHelper.ReplaceInvalidChars(attachVideoModel.FileName, "_")), 0);
								System.IO.File.Copy(text, text2, true);
								if (System.IO.File.Exists(text2))
								{
									num++;
								}
							}
						}
						catch (Exception ex3)
						{
							this._logger.Info("Pre NoteAtt recover exception: " + ex3.Message);
						}
					}
					else
					{
						// Other media items are copied straight to the default destination. Copy
						// errors are logged and the item is not counted.
						try
						{
							System.IO.File.Copy(text, text2, true);
							if (System.IO.File.Exists(text2))
							{
								num++;
							}
						}
						catch (Exception ex4)
						{
							this._logger.Error(string.Format("SingleToPc error:{0}", ex4));
						}
					}
				}
			}
			else
			{
				// Non-media types are copied directly to the default destination.
				try
				{
					System.IO.File.Copy(text, text2, true);
					if (System.IO.File.Exists(text2))
					{
						num++;
					}
				}
				catch (Exception ex5)
				{
					this._logger.Error(string.Format("SingleToPc error:{0}", ex5));
				}
			}
			return num;
		}

		public event EventHandler<IPreview> SwitchCallBack;

		public event EventHandler<IPreview> CheckedChanged;

		/// <summary>
		/// Called by the progress box when it is asked to close. After a finished run it opens the
		/// folder and allows the close. During a run it asks the user: Yes sets _isStopRecv, which
		/// the worker honours before its next item, opens the folder with whatever was saved so
		/// far, and allows the close. No keeps the box open.
		/// </summary>
		private bool CanCloseProgressBox()
		{
			if (this._isRecoverFinish)
			{
				this.OpenRecoverPath();
				return true;
			}
			if (YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("Canel_StopSaveTips"), Components.LanSer.GetString("Canel_StopSaveTitles"), Components.LanSer.GetString("btn_yes"), Components.LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == MessageBoxResult.Yes)
			{
				this._isStopRecv = true;
				this.OpenRecoverPath();
				return true;
			}
			return false;
		}

		public void OpenRecoverPath()
		{
			// The folder is opened only when the path is non-empty and exists. Process.Start on a
			// directory opens it in the shell.
			if (this.FolderToOpen?.Length > 0 && Directory.Exists(this.FolderToOpen))
			{
				Process.Start(this.FolderToOpen);
			}
		}

		/// <summary>
		/// Reduces the selection flags to their distinct values. An empty list gives 0 values and
		/// false. One value, such as [true, true], gives that value. Two values give null for a
		/// mixed selection.
		/// </summary>
		private void UpdateIsAllChecked()
		{
			List<bool> list = (from x in this.Files
			select x.IsSelected).Distinct<bool>().ToList<bool>();
			if (object.Equals(0, list.Count))
			{
				this.IsAllChecked = new bool?(false);
				return;
			}
			if (object.Equals(1, list.Count))
			{
				this.IsAllChecked = new bool?(list.First<bool>());
				return;
			}
			this.IsAllChecked = null;
		}

		/// <summary>
		/// Handler for the messenger's Checked token. The bool argument is not used; it just
		/// refreshes the totals, and the returned value is discarded by the registration lambda.
		/// </summary>
		private object Checked(bool p)
		{
			this.FrushStatus();
			return this.Files.Any((IPreview x) => x.IsSelected);
		}

		/// <summary>
		/// Recomputes every selection-derived property from Files. The zero check comes before the
		/// comparison with Files.Count, so an empty list yields false, not true. For example, 5
		/// items with 2 selected give CheckedNum 2 and IsAllChecked null.
		/// </summary>
		private void FrushStatus()
		{
			this.IsSaveChecked = this.Files.Any((IPreview x) => x.IsSelected);
			this.CheckedNum = (from a in this.Files
			where a.IsSelected
			select a).ToList<IPreview>().Count;
			if (object.Equals(0, this.CheckedNum))
			{
				this.IsAllChecked = new bool?(false);
			}
			else if (this.CheckedNum == this.Files.Count)
			{
				this.IsAllChecked = new bool?(true);
			}
			else
			{
				this.IsAllChecked = null;
			}
			this.CheckedSize = (from o in (from a in this.Files
			where a.IsSelected
			select a).ToList<IPreview>()
			select o.FileSize).ToList<long>().Sum();
		}

		/// <summary>
		/// Clears the per-run flags: finished, stop requested, and whether the disconnect message
		/// has already been shown.
		/// </summary>
		private void InitData()
		{
			this._isRecoverFinish = false;
			this._isStopRecv = false;
			this._bNoDeviceMsg = false;
		}

		/// <summary>
		/// Returns true only when both checks pass. Failing feature access sends a purchase-page
		/// analytics event, labelled by mode, and shows the upgrade dialog modally. The
		/// device-limit check is skipped in FormatConvert and keyed on the selected backup UUID. In
		/// iCloud mode it offers buy or contact support; in other modes it shows a network error or
		/// the device-limit dialog. Every failure returns false.
		/// </summary>
		private bool GetRegisterStates()
		{
			string text;
			if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out text))
			{
				if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FormatConvert)
				{
					GAHelper.Click_Buy_Label1 = "Upgrade";
					GAHelper.Click_Buy_Label2 = "Upgrade_Convert_Single";
					SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>
					{
						{
							"Label1",
							"Upgrade"
						},
						{
							"Label2",
							"Upgrade_Convert_Single"
						}
					}, null);
				}
				else
				{
					GAHelper.Click_Buy_Label1 = "Upgrade";
					GAHelper.Click_Buy_Label2 = "Upgrade_Preview_Bottom";
					SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>
					{
						{
							"Label1",
							"Upgrade"
						},
						{
							"Label2",
							"Upgrade_Preview_Bottom"
						}
					}, null);
				}
				RegisterLimitDialog registerLimitDialog = new RegisterLimitDialog
				{
					LimitValue = "PreviewData"
				};
				registerLimitDialog.Owner = this._window;
				registerLimitDialog.GetShowUpgradeSource = ShowUpgradeSource.ClickRecover;
				registerLimitDialog.GetShowPageSource = ShowUpgradePageSource.Preview;
				registerLimitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				registerLimitDialog.ShowDialog();
				return false;
			}
            if (MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.FormatConvert &&
				!RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID))
			{
				if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
				{
					MessageBoxResult messageBoxResult = YesNoMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("iCloud_AppleIdOverLimit"), Components.AppConfig.Name), "", Components.LanSer.GetString("menu_buy"), Components.LanSer.GetString("btn_contact_us"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
					if (messageBoxResult == MessageBoxResult.Yes)
					{
						Common.BuyProduct(ClickFunctionType.Public, CoreFunc.None, BuyJumpType.None, BuyIndirectJumpType.None);
					}
					else if (messageBoxResult == MessageBoxResult.No)
					{
						new AgentSupportImpl().JumpLink(ProductLinkType.ContactSupport, string.Empty);
					}
					return false;
				}
				if (RegisterLimitHelper.GetIsNetworkError())
				{
					OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
					return false;
				}
				ComRegisterHelper.ShowDeviceLimitDialog();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Folder picker pre-filled with the last saved recovery path from config. On OK the choice
		/// is stored both in RecoverPath and in config for the next time; any other result returns
		/// false.
		/// </summary>
		private bool GetRevSelectPath()
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.ShowNewFolderButton = true;
			folderBrowserDialog.SelectedPath = ConfigHelper.GetKeyValue("SelectedRecoverPath");
			if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}
			this.RecoverPath = folderBrowserDialog.SelectedPath;
			ConfigHelper.AddKey("SelectedRecoverPath", this.RecoverPath);
			return true;
		}

		/// <summary>
		/// The timestamp placeholder has the same 19-character length as the real "yyyy-MM-dd
		/// HH.mm.ss" segment, so this measures the final folder path length against a limit of 200.
		/// </summary>
		private bool ChechPathValid()
		{
			string path = "0000-00-00 00.00.00";
			if (Path.Combine(new string[]
			{
				this.RecoverPath,
				"UltData",
				DataRecoverVM.Instance.strDeviceName,
				path
			}).Length > 200)
			{
				OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToPC_PathTooLong"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
				return false;
			}
			// The free-space check is skipped when RecoverToPC_Size is -1. The message shows the
			// path's first character, the drive letter, and the required size.
			long specifyDirectoryFreeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(this.RecoverPath);
			if (-1L != DataManageVM.Instance.RecoverToPC_Size && specifyDirectoryFreeSpace < DataManageVM.Instance.RecoverToPC_Size)
			{
				OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("RecoverToPC_ChangePath"), this.RecoverPath.Substring(0, 1), FileSizeHelper.GetFileSize(DataManageVM.Instance.RecoverToPC_Size)), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs on the UI thread after the export task ends. In FormatConvert it reports the
		/// elapsed whole seconds, and "Success" only when every item was saved.
		/// </summary>
		private void ResoultRecover(string id, ProgressBoxVM progressBoxVM, int total, int num)
		{
			this._logger.Info(string.Format("Resoult Recover id:{0},total:{1},num: {2}", id, total, num));
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FormatConvert)
			{
				double totalSeconds = (DateTime.Now - this._datetimeStartSave).TotalSeconds;
				string label2 = (num == total) ? "Success" : "Fail";
				SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Result_Store, new Dictionary<string, string>
				{
					{
						"Label1",
						totalSeconds.ToString("0")
					},
					{
						"Label2",
						label2
					},
					{
						"Label3",
						string.Empty
					},
					{
						"Label4",
						"Preview"
					}
				}, null);
			}
			// With no successes the box is closed and a failure message is shown. A partial run
			// shows the failed count, so total 5 with num 3 reports 2. Items skipped after a
			// cancel count as failed here. A full run shows the saved count.
			if (num == 0)
			{
				ProgressBox.Close(id);
				string text2 = Components.LanSer.GetString("btn_ok");
				OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToPC_RecoverFailed"), "", text2, MessageBoxImage.Exclamation, Application.Current.MainWindow);
			}
			else if (num < total)
			{
				progressBoxVM.RecoverSucc = RecoverStatus.RecoverFail;
				ProgressBox.Update(id, 100.0, string.Format(Components.LanSer.GetString("ExportFailedTip"), total - num));
			}
			else
			{
				progressBoxVM.RecoverSucc = RecoverStatus.RecoverSucc;
				ProgressBox.Update(id, 100.0, string.Format(Components.LanSer.GetString("Save_tips"), num));
			}
			this._logger.Info(string.Format("Resoult RecoverSucc:{0}", progressBoxVM.RecoverSucc));
		}

		/// <summary>
		/// Runs after a successful registration. It rechecks feature access and then the device
		/// limit, and if both pass it hides the watermark when the owner is a PreviewWindow.
		/// </summary>
		private void _registerHelper_RegisterSuccessNaviWebUrlAction()
		{
			string text;
			this.IsRegistered = ComRegisterHelper.CanUseFeatureAccountCenterV3(out text);
			if (this.IsRegistered)
			{
				this.IsRegistered = RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID);
			}
			if (this.IsRegistered)
			{
				PreviewWindow previewWindow;
				if ((previewWindow = (this._window as PreviewWindow)) != null)
				{
					previewWindow.HideWaterMark();
				}
			}
		}

		/// <summary>
		/// Detects a lost device only in FromDevice mode. It is called from the worker task, so the
		/// dialog is marshalled to the UI thread. _bNoDeviceMsg limits the message to once per run,
		/// and InitData resets it.
		/// </summary>
		private bool JudgeNoDevice()
		{
			if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice && Singleton<DeviceManager>.GetInstance().GetCurDeviceMode() == DeviceMode.None)
			{
				if (!this._bNoDeviceMsg)
				{
					this._bNoDeviceMsg = true;
					Execute.OnUIThread(delegate
					{
						OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToPC_Failed_DisConnected"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
					});
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Set by JudgeNoDevice once the disconnect message has been queued, and cleared by
		/// InitData.
		/// </summary>
		private bool _bNoDeviceMsg { get; set; }

		/// <summary>
		/// Items are added before FrushStatus so the initial totals reflect their existing
		/// selection.
		/// </summary>
		public PreviewViewModel(List<IPreview> files, IPreview selectedItem, Window window, bool isiCloud)
		{
			this._logger = log4net.LogManager.GetLogger("PreviewViewModel");
			this._isRegistered = ComRegisterHelper.CanUseFeatureAccountCenterV3(out string purchaseUrl);
			this._files = new BindableCollection<IPreview>();
			this._isAllChecked = new bool?(false);
			this._isiCloud = isiCloud;
			this._window = window;
			this.Files.AddRange(files, -1);
			this.File = selectedItem;
			// The view sends bool messages on TypeCheckToken.Checked when an item's selection
			// changes. The handler recomputes the totals.
			Messenger.Default.Register<bool>(this, TypeCheckToken.Checked, delegate(bool p)
			{
				this.Checked(p);
			}, true);
			this.FrushStatus();
			this.InitData();
			// Both subscriptions are on long-lived sources. Close removes them, so it should be
			// called when the window closes.
			CommonUrlAction.ThanksRegisterAction += this._registerHelper_RegisterSuccessNaviWebUrlAction;
			AccountCenterManager.Instance.OnUserEntitlementsChanged += this.Instance_OnUserEntitlementsChanged;
			// Outside FormatConvert, registration also requires passing the device limit for the
			// selected backup.
			this.IsRegistered = ComRegisterHelper.CanUseFeatureAccountCenterV3(out purchaseUrl);
			if (this.IsRegistered && MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.FormatConvert)
			{
				this.IsRegistered = RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID);
			}
		}

		/// <summary>
		/// Re-evaluates only feature access when entitlements change; the device limit is not
		/// rechecked here.
		/// </summary>
		private void Instance_OnUserEntitlementsChanged(object sender, UserEntitlementsChangedEventArgs e)
		{
			string empty = string.Empty;
			this.IsRegistered = ComRegisterHelper.CanUseFeatureAccountCenterV3(out empty);
		}

		/// <summary>
		/// Detaches this instance from the two events and the messenger that the constructor
		/// subscribed to.
		/// </summary>
		public void Close()
		{
			CommonUrlAction.ThanksRegisterAction -= this._registerHelper_RegisterSuccessNaviWebUrlAction;
			AccountCenterManager.Instance.OnUserEntitlementsChanged -= this.Instance_OnUserEntitlementsChanged;
			Messenger.Default.Unregister<bool>(this);
		}

		private log4net.ILog _logger;

		private bool _isiCloud;

		/// <summary>
		/// Export folder of the current or last run. It is set before the worker starts and read by
		/// SingleToPc and OpenRecoverPath.
		/// </summary>
		public string FolderToOpen;

		/// <summary>
		/// Root folder chosen in GetRevSelectPath and used by the path checks and the folder
		/// layout.
		/// </summary>
		private string RecoverPath;

		/// <summary>
		/// Set by the export continuation. It lets CanCloseProgressBox close the box without
		/// asking.
		/// </summary>
		private bool _isRecoverFinish;

		/// <summary>
		/// Set when the user confirms a cancel. The worker checks it before each item.
		/// </summary>
		private bool _isStopRecv;

		private Window _window;

		/// <summary>
		/// Set by Save only. ResoultRecover subtracts it from the current time to report the
		/// duration.
		/// </summary>
		private DateTime _datetimeStartSave;

		private bool _isRegistered;

		public bool _isSaveChecked;

		private IPreview _file;

		private BindableCollection<IPreview> _files;

		private bool? _isAllChecked;

		private int _checkedNum;

		private long _checkedSize;
	}
}
