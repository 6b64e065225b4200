/*
 * Exports the data the user selected to a new timestamped folder on the computer. Record-like data
 * becomes HTML, PDF, CSV or VCF documents, and file-like data is copied as media files. The method
 * first resets the progress state and builds FolderToOpen. It may then download cloud files, and
 * next either copies one file in right-menu mode or walks the distinct SelectedTypes, running the
 * branch that matches each type. Each branch adds its item count to Current and its exported count
 * to SuccessNum. StopRecovery is checked between branches so a stop request ends the walk.
 * Finally, SuccessNum is compared with Total to choose the result passed to eventRecoverFinish,
 * and the shared single-file and stop flags are reset.
 */
using AppService.Component;
using AppService.Core;
using DeviceProcessor.Bases;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Models.Converts;
using DeviceProcessor.Models.Infos.Interlayers;
using DeviceProcessor.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using TS.Common.Helper;
using TS.Foundation.Data.Contact;
using CYSAREX.Preview.Interfaces;
using UltData.Converters;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.WeChat;
using UltDataLibs.DataAnalysis;
using UltDataLibs.HtmlSerial;

namespace UltData.ViewModels.RecoverFromDevice
{
    internal partial class DataRecoverVM
    {
		/// <summary>
		/// Returns 1 when StopRecovery is already set once the cloud download step is done. In that
		/// case no folder is created, nothing is exported, the shared flags are not reset and
		/// eventRecoverFinish is not raised. Every run that gets past that check returns 0,
		/// whatever the outcome; the outcome reaches listeners only through the event.
		/// </summary>
		private int RecoverDataToPC()
		{
			// The title, tip, percent, counters and fail tip are reset together, so a view bound
			// to them shows a fresh run rather than the figures left by the previous export.
			this.ExportTitle = Components.LanSer.GetString("RecoveringDataTip");
			this.RecoverTip = Components.LanSer.GetString("RecoverToPC_Exporting");
			this.RecoverPercent = 0.0;
			this.Current = 0;
			// Total is both the progress denominator and the target for a full success at the end.
			// Right-menu mode exports exactly one file, so it uses 1. Otherwise _exportTotal is
			// taken as it stands.
			this.Total = (this.isRightMenuMode ? 1 : this._exportTotal);
			this.FailTip = "";
			// The start report is sent asynchronously, so the export does not wait on it.
			UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRate, GAction.StartRecoveryPC, "");
			// Only the Backup and History recovery modes send this second report, which carries
			// the item count and the total size.
			if (Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode))
			{
				// The size is divided by 1024 twice and labelled MB, so TotalSize is treated as
				// bytes. For example, 5,242,880 becomes 5.00MB with the two-decimal "f2" format.
				UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.BackupRecovery, null, 0, GACategory.RecoverData, GAction.RecoverToComputerStart, new Dictionary<string, string>
				{
					{
						"label1",
						this.Total.ToString()
					},
					{
						"label2",
						string.Format("{0}MB", (this.TotalSize / 1024.0 / 1024.0).ToString("f2"))
					}
				}, null);
			}
			// This localized tip is passed to the HTML exporters as their search help text. Every
			// call below passes an empty string instead when PDF is the chosen format.
			string searchHelpTip = Components.LanSer.GetString("RecoverToPC_SearchHelp");
			// Trimming keeps leading or trailing spaces in the device name out of the folder path
			// segment.
			this.strDeviceName = this.strDeviceName.Trim();
			// The time uses dots rather than colons because Windows paths cannot contain colons.
			// Two runs started within the same second get the same folder name.
			string timeStamp = TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH.mm.ss");
			// The export root is RecoverPath, then the application name, then the device name,
			// then the timestamp. Every type folder below is created under this path, and it is
			// also the folder shown to the user afterwards.
			this.FolderToOpen = Path.Combine(new string[]
			{
				this.RecoverPath,
				Components.AppConfig.Name,
				this.strDeviceName,
				timeStamp
			});
			// HTML line break used inside exported cells. It is handed to the notes and calculator
			// exporters and joins a message subject to its body.
			string lineBreak = "<br/>";
			this.SuccessNum = 0;
			// The cloud tile counts as selected when it is fully or partly selected. Its files are
			// downloaded before any export so the later cloud branch can find them on disk.
			// Right-menu mode skips this because it downloads its single file itself.
			DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.iCloud);
			if (dataModel != null && dataModel.SelectedType != DataSelectedType.UnSelect && !this.isRightMenuMode)
			{
				// _isDownloadFile records whether the download step ran for this export.
				this._isDownloadFile = true;
				this.DownloadiCloudFiles();
			}
			else
			{
				this._isDownloadFile = false;
			}
			// A stop requested during the download ends the run here, before any folder is
			// created.
			if (this.StopRecovery)
			{
				return 1;
			}
			try
			{
				// CreateDirectory also creates any missing parent folders and does nothing if the
				// folder already exists.
				Directory.CreateDirectory(this.FolderToOpen);
			}
			catch (Exception ex)
			{
				UnauthorizedAccessException accessException;
				// Only a permission failure is handled. The user is told which drive could not be
				// written, using the first character of the path (for example "D" from "D:\...").
				// Clearing SelectedTypes then makes the type loop below export nothing. Any other
				// exception here is swallowed and the export carries on.
				if ((accessException = (ex as UnauthorizedAccessException)) != null)
				{
					// The dialog is sent to the UI thread through Execute.OnUIThread, because WPF
					// windows must be created on that thread.
					Execute.OnUIThread(delegate
					{
						OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("NoPermissionsTip"), this.FolderToOpen.Substring(0, 1)), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
					});
					base.Logger.Info("RecoverToPC Exception: " + accessException.ToString());
					this.SelectedTypes.Clear();
				}
			}
			// Any exception escaping a branch below is logged by the catch at the end. The
			// remaining types are then skipped, but the finishing steps still run and the event is
			// still raised.
			try
			{
				// Right-menu mode exports exactly one file: recoverSingleFilePath, or
				// iCloudFileModel when that is set. The target folder is named after the selected
				// type.
				if (this.isRightMenuMode)
				{
					// Current is advanced before the copy, so progress counts the file even when
					// the copy fails.
					this.Current++;
					bool skipSingle = false;
					// A photo or photo-video file in FromDevice mode is skipped when
					// JudgeNoDevice() returns true. It is then neither copied nor counted as a
					// success.
					if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice && (DataManageVM.Instance.SelectedModel.SwitchType == DataManageType.Photos || DataManageVM.Instance.SelectedModel.SwitchType == DataManageType.PhotoVideo) && this.JudgeNoDevice())
					{
						skipSingle = true;
					}
					if (!skipSingle)
					{
						// The type folder uses the enum member name through ToString, not a
						// localized string.
						string typeFolder = Path.Combine(this.FolderToOpen, DataManageVM.Instance.SelectedModel.SwitchType.ToString());
						Directory.CreateDirectory(typeFolder);
						// Characters that are not valid in a file name are replaced with "_"
						// before the path is built.
						string targetFile = Path.Combine(typeFolder, FilePathHelper.ReplaceInvalidChars(this.recoverSingleFileName, "_"));
						try
						{
							// The target path is run through DiskHelper.GenerateLoadFileName
							// before copying. The returned path is the one later checked with
							// File.Exists.
							targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
							if (this.iCloudFileModel == null)
							{
								this.CopyFile(this.recoverSingleFilePath, targetFile, true);
							}
							else
							{
								// A cloud file that has not been fetched yet is downloaded first.
								// It is copied only if the download left it on disk.
								if (!File.Exists(this.iCloudFileModel.Path))
								{
									this.Download(this.iCloudFileModel);
								}
								if (File.Exists(this.iCloudFileModel.Path))
								{
									this.CopyFile(this.iCloudFileModel.Path, targetFile, true);
								}
							}
						}
						catch (Exception ex)
						{
							base.Logger.Info("Single recover exception: " + ex.Message);
						}
						if (File.Exists(targetFile))
						{
							this.SuccessNum++;
						}
					}
					// Clearing the list makes the type loop below run zero times, so right-menu
					// mode exports only the single file.
					this.SelectedTypes.Clear();
				}
				// Duplicates are removed so a type listed twice is not exported twice or counted
				// twice against Total.
				this.SelectedTypes = this.SelectedTypes.Distinct<DataManageType>().ToList<DataManageType>();
				foreach (DataManageType dataManageType in this.SelectedTypes)
				{
					// Each type has its own format setting. A branch looks only at the flags it
					// supports. For example, Calendars writes HTML, or HTML plus PDF, even when
					// CSV is chosen.
					RecoverFormat recoverFormat = RecoverSettingVM.Instance.GetRecoverFormat(dataManageType);
					object[] logParts = new object[]
					{
						"Recover to pc, data and format: ",
						dataManageType,
						", ",
						recoverFormat
					};
					base.Logger.Info(string.Concat(logParts));
					bool isPdf = recoverFormat == RecoverFormat.RF_pdf;
					bool isCsv = recoverFormat == RecoverFormat.RF_csv;
					bool isVcf = recoverFormat == RecoverFormat.RF_vcf;
					// StopRecovery is checked before every type and again after every type branch.
					// A stop therefore ends the loop at the next branch boundary, and the partial
					// counts are kept.
					if (this.StopRecovery)
					{
						break;
					}
					// Contacts fill several lists that are kept index-aligned. contactInfos,
					// deletedFlags and imagePaths feed the VCF and CSV writers. contactRows and
					// contactStates feed the HTML writer. index numbers the copied avatar files.
					if (dataManageType == DataManageType.Contacts)
					{
						List<ContactInfoWrapper> contactInfos = new List<ContactInfoWrapper>();
						List<List<string>> contactRows = new List<List<string>>();
						List<List<int>> contactStates = new List<List<int>>();
						List<int> deletedFlags = new List<int>();
						List<string> imagePaths = new List<string>();
						int index = 0;
						string contactsFolder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_Contacts"));
						Directory.CreateDirectory(contactsFolder);
						string imageFolder = Path.Combine(contactsFolder, "Image");
						Directory.CreateDirectory(imageFolder);
						// The default avatar is copied once into Image, where rows without a photo
						// refer to it. If the copy fails, the failure is ignored and those rows
						// point to a missing file.
						string defaultImage = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Resource", "User.png");
						try
						{
							this.CopyFile(defaultImage, Path.Combine(imageFolder, "User.png"), true);
						}
						catch (Exception)
						{
						}
						// GetDefaultView wraps the selected contacts in a collection view. The
						// grouping and the two sort keys apply when the view is enumerated below,
						// so contacts come out ordered by SortStr and then by DisplayName.
						ICollectionView contactsView = CollectionViewSource.GetDefaultView(from y in ContactsVM.Instance.ContactsFileterList
						where y.IsSelected
						select y);
						contactsView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						contactsView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						contactsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
						foreach (ContactModel contactModel in contactsView)
						{
							// Stopping part way through still exports the contacts gathered so
							// far, because the export call after the loop always runs.
							if (this.StopRecovery)
							{
								break;
							}
							StructContactData data = contactModel.Data;
							contactInfos.Add(this.ConvertContactStruct(data));
							List<string> row = new List<string>();
							List<int> states = new List<int>();
							// The avatar comes from the full image if that file exists, else from
							// the thumbnail, else the default. For example, the third contact
							// (index 2) with an image gets "2.png". imagePaths stores the source
							// path, or an empty string, so it stays aligned with contactInfos.
							if (!string.IsNullOrEmpty(data.image_path) && File.Exists(data.image_path))
							{
								string imageName = index.ToString() + ".png";
								this.CopyFile(data.image_path, Path.Combine(imageFolder, imageName), true);
								row.Add(imageName);
								imagePaths.Add(data.image_path);
							}
							else if (!string.IsNullOrEmpty(data.thumb_path) && File.Exists(data.thumb_path))
							{
								string imageName = index.ToString() + ".png";
								this.CopyFile(data.thumb_path, Path.Combine(imageFolder, imageName), true);
								row.Add(imageName);
								imagePaths.Add(data.thumb_path);
							}
							else
							{
								row.Add("User.png");
								imagePaths.Add(string.Empty);
							}
							// A row is the avatar name, then the display name, then label/value
							// pairs. states gets one entry for the name and one per pair. For
							// example, one phone and one email make a six-cell row with three
							// states.
							row.Add(contactModel.DisplayName);
							states.Add((contactModel.IsDeleted ? 1 : 0));
							// The optional single-value fields have no deleted flag of their own,
							// so each takes the deleted state of the whole contact.
							if (!string.IsNullOrEmpty(data.FirstPhonetic))
							{
								row.Add(Components.LanSer.GetString("Contact_FirstNamePY"));
								row.Add(data.FirstPhonetic);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							if (!string.IsNullOrEmpty(data.MiddlePhonetic))
							{
								row.Add(Components.LanSer.GetString("Contact_CenterNamePY"));
								row.Add(data.MiddlePhonetic);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							if (!string.IsNullOrEmpty(data.LastPhonetic))
							{
								row.Add(Components.LanSer.GetString("Contact_LastNamePY"));
								row.Add(data.LastPhonetic);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							if (!string.IsNullOrEmpty(data.Nickname))
							{
								row.Add(Components.LanSer.GetString("Contact_NickName"));
								row.Add(data.Nickname);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							if (!string.IsNullOrEmpty(data.Organization))
							{
								row.Add(Components.LanSer.GetString("ListView_Head_Company"));
								row.Add(data.Organization);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							if (!string.IsNullOrEmpty(data.Department))
							{
								row.Add(Components.LanSer.GetString("Contact_Department"));
								row.Add(data.Department);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							if (!string.IsNullOrEmpty(data.JobTitle))
							{
								row.Add(Components.LanSer.GetString("Contact_JobTitle"));
								row.Add(data.JobTitle);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							// Multi-value items carry their own tag. Only the exact tag "deleted"
							// marks the cell as deleted, so an item can be flagged even when its
							// contact is not.
							foreach (StructContactItem phone in data.phones)
							{
								// The "_$!<" and ">!$_" wrappers are removed before the label is
								// mapped to display text. A label without them passes through
								// unchanged.
								string label = phone.label_name.Replace("_$!<", "").Replace(">!$_", "");
								row.Add(PhoneTypeConverter.Convert(label));
								row.Add(phone.values);
								states.Add((phone.tag == "deleted") ? 1 : 0);
							}
							foreach (StructContactItem email in data.emails)
							{
								string label = email.label_name.Replace("_$!<", "").Replace(">!$_", "");
								row.Add(EmailTypeConverter.Convert(label));
								row.Add(email.values);
								states.Add((email.tag == "deleted") ? 1 : 0);
							}
							foreach (StructContactItem url in data.urls)
							{
								string label = url.label_name.Replace("_$!<", "").Replace(">!$_", "");
								row.Add(UrlTypeConverter.Convert(label));
								row.Add(url.values);
								states.Add((url.tag == "deleted") ? 1 : 0);
							}
							// Each address becomes one multi-line cell in a fixed order: Country,
							// State, City, SubLocality, Street, ZIP. Each part present is followed
							// by "\n", and missing keys are skipped. For example, only City and
							// ZIP give the city line and then the ZIP line. When keys is null the
							// cell is empty.
							foreach (StructContactAddress contactAddress in data.addresses)
							{
								string label = contactAddress.label_name.Replace("_$!<", "").Replace(">!$_", "");
								row.Add(AddressTypeConverter.Convert(label));
								string address = "";
								if (contactAddress.keys != null)
								{
									StructContactKeys key = contactAddress.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "Country");
									if (key != null)
									{
										address = address + key.keyValue + "\n";
									}
									key = contactAddress.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "State");
									if (key != null)
									{
										address = address + key.keyValue + "\n";
									}
									key = contactAddress.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "City");
									if (key != null)
									{
										address = address + key.keyValue + "\n";
									}
									key = contactAddress.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "SubLocality");
									if (key != null)
									{
										address = address + key.keyValue + "\n";
									}
									key = contactAddress.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "Street");
									if (key != null)
									{
										address = address + key.keyValue + "\n";
									}
									key = contactAddress.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "ZIP");
									if (key != null)
									{
										address = address + key.keyValue + "\n";
									}
								}
								row.Add(address);
								// Addresses take their state straight from is_deleted rather than
								// from a tag string.
								states.Add(contactAddress.is_deleted);
							}
							if (!string.IsNullOrEmpty(data.birthday))
							{
								row.Add(Components.LanSer.GetString("ListView_Birthday_Birthday"));
								row.Add(data.birthday);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							foreach (StructContactItem date in data.dates)
							{
								string label = date.label_name.Replace("_$!<", "").Replace(">!$_", "");
								// DateTypeConverter is called as a multi-value converter, with the
								// label as the only element of the array, and its result is turned
								// into a string.
								row.Add(new DateTypeConverter().Convert(new object[]
								{
									label
								}, null, null, null).ToString());
								row.Add(date.values);
								states.Add((date.tag == "deleted") ? 1 : 0);
							}
							foreach (StructContactItem relateName in data.relatenames)
							{
								string label = relateName.label_name.Replace("_$!<", "").Replace(">!$_", "");
								row.Add(RelateNameTypeConverter.Convert(label));
								row.Add(relateName.values);
								states.Add((relateName.tag == "deleted") ? 1 : 0);
							}
							foreach (StructContactAddress im in data.ims)
							{
								string label = im.label_name.Replace("_$!<", "").Replace(">!$_", "");
								// The "im" parameter tells SocialsTypeConverter which label set to
								// use; the socials loop below passes "social". Only the first key
								// named "username" becomes the value, and the value is left empty
								// when there is none.
								row.Add(new SocialsTypeConverter().Convert(new object[]
								{
									label
								}, null, "im", null).ToString());
								string userName = "";
								if (im.keys != null)
								{
									StructContactKeys key = im.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "username");
									if (key != null)
									{
										userName = key.keyValue;
									}
								}
								row.Add(userName);
								states.Add(im.is_deleted);
							}
							foreach (StructContactAddress social in data.socials)
							{
								string label = social.label_name.Replace("_$!<", "").Replace(">!$_", "");
								row.Add(new SocialsTypeConverter().Convert(new object[]
								{
									label
								}, null, "social", null).ToString());
								string userName = "";
								if (social.keys != null)
								{
									StructContactKeys key = social.keys.FirstOrDefault((StructContactKeys x) => x.keyName == "username");
									if (key != null)
									{
										userName = key.keyValue;
									}
								}
								row.Add(userName);
								states.Add(social.is_deleted);
							}
							if (!string.IsNullOrEmpty(data.Note))
							{
								row.Add(Components.LanSer.GetString("ListView_Notes_Notes"));
								row.Add(data.Note);
								states.Add((contactModel.IsDeleted ? 1 : 0));
							}
							// The row, its states and the contact's deleted flag are appended
							// together. This keeps the lists index-aligned with contactInfos and
							// imagePaths.
							contactRows.Add(row);
							contactStates.Add(states);
							deletedFlags.Add(contactModel.IsDeleted ? 1 : 0);
							index++;
						}
						// VCF and CSV are written from contactInfos. Every other format writes
						// Contacts.html from the rows. There is no PDF step, so a PDF choice
						// produces only the HTML file, without the search tip.
						DataRecoverVM.RecoverResult contactsResult = DataRecoverVM.RecoverResult.Success;
						if (isVcf)
						{
							contactsResult = this.ExportToVCF(contactsFolder, contactInfos, deletedFlags, imagePaths);
						}
						else if (isCsv)
						{
							contactsResult = this.ExportToCSV(contactsFolder, contactInfos);
						}
						else
						{
							contactsResult = ((new ExportHtmlWrapper().ExportContacts(Path.Combine(contactsFolder, "Contacts.html"), "Contacts", isPdf ? "" : searchHelpTip, contactRows, contactStates) != 0) ? DataRecoverVM.RecoverResult.Fail : DataRecoverVM.RecoverResult.Success);
						}
						// Every exported contact counts as a success when the writer succeeds.
						// Current advances by the same number either way, so a failed export still
						// moves the progress bar.
						if (contactsResult == DataRecoverVM.RecoverResult.Success)
						{
							this.SuccessNum += contactInfos.Count;
						}
						this.Current += contactInfos.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Messenger contacts are always written as HTML. Each row uses the default
					// avatar, the display name, and every phone under a generic "Others" label
					// with state 0.
					if (dataManageType == DataManageType.Messenger)
					{
						List<List<string>> rows = new List<List<string>>();
						List<List<int>> rowStates = new List<List<int>>();
						string messengerFolder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_Messenger"));
						Directory.CreateDirectory(messengerFolder);
						string imageFolder = Path.Combine(messengerFolder, "Image");
						Directory.CreateDirectory(imageFolder);
						string defaultImage = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Resource", "User.png");
						try
						{
							this.CopyFile(defaultImage, Path.Combine(imageFolder, "User.png"), true);
						}
						catch (Exception)
						{
						}
						ICollectionView messengerView = CollectionViewSource.GetDefaultView(from y in MessengerVM.Instance.ContactsFileterList
						where y.IsSelected
						select y);
						messengerView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
						foreach (ContactModel contactModel in messengerView)
						{
							if (this.StopRecovery)
							{
								break;
							}
							StructContactData data = contactModel.Data;
							List<string> row = new List<string>();
							List<int> states = new List<int>();
							row.Add("User.png");
							row.Add(contactModel.DisplayName);
							states.Add((contactModel.IsDeleted ? 1 : 0));
							foreach (StructContactItem phone in data.phones)
							{
								row.Add(Components.LanSer.GetString("ListView_Document_Others"));
								row.Add(phone.values);
								states.Add(0);
							}
							rows.Add(row);
							rowStates.Add(states);
						}
						// The HTML writers return 0 on success; only then are the rows counted as
						// successes.
						if (new ExportHtmlWrapper().ExportContacts(Path.Combine(messengerFolder, "Messenger.html"), "Messenger", isPdf ? "" : searchHelpTip, rows, rowStates) == 0)
						{
							this.SuccessNum += rows.Count;
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Bookmarks have three columns: title, folder and URL. Unlike contacts,
					// deletedFlags holds one flag per row, not one per cell. Rows are ordered by
					// SortStr and then by Title.
					if (dataManageType == DataManageType.Bookmarks)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Title"));
						headers.Add(Components.LanSer.GetString("ListView_Safari_Location"));
						headers.Add(Components.LanSer.GetString("ListView_Safari_URL"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView bookmarksView = CollectionViewSource.GetDefaultView(from y in SafariBookmarkVM.Instance.SafariBookmarkFilterList
						where y.IsSelected
						select y);
						bookmarksView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						bookmarksView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						bookmarksView.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
						foreach (SafariBookmarkModel bookmark in bookmarksView)
						{
							deletedFlags.Add(bookmark.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(bookmark.Title);
							row.Add(bookmark.Folder);
							row.Add(bookmark.URL);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("RecoverDevice_DataSelect_SafariBookmarks"));
						Directory.CreateDirectory(folder);
						string htmlPath = Path.Combine(folder, "SafariBookmarks.html");
						string pdfPath = Path.Combine(folder, "SafariBookmarks.pdf");
						string csvPath = Path.Combine(folder, "SafariBookmarks.csv");
						// CSV writes only the .csv file. The continue statement skips the
						// remaining branches and stop checks for this type; the check at the top
						// of the next pass catches a stop.
						if (isCsv)
						{
							if (this.WriteToCSV(csvPath, headers, rows) == 0)
							{
								this.SuccessNum += rows.Count;
							}
							this.Current += rows.Count;
							this.UpdateRecoverPercent();
							continue;
						}
						// For PDF the HTML file is an intermediate: it is converted, then given
						// the attribute that FilePathHelper.GetAttibuteByInt(2) returns. Rows
						// count as successes only if both steps succeed. Current advances whatever
						// happens.
						if (new ExportHtmlWrapper().ExportMultiColumn(htmlPath, "SafariBookmarks", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							if (isPdf)
							{
								if (PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
								{
									File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
									this.SuccessNum += rows.Count;
								}
							}
							else
							{
								this.SuccessNum += rows.Count;
							}
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// History follows the bookmark pattern with two columns, title and URL, and
					// the same CSV, HTML and PDF handling.
					if (dataManageType == DataManageType.SafariHistory)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Title"));
						headers.Add(Components.LanSer.GetString("ListView_Safari_URL"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView historyView = CollectionViewSource.GetDefaultView(from y in SafariHistoryVM.Instance.SafariHistoryFilterList
						where y.IsSelected
						select y);
						historyView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						historyView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						historyView.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
						foreach (SafariHistoryModel history in historyView)
						{
							deletedFlags.Add(history.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(history.Title);
							row.Add(history.URL);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("RecoverDevice_DataSelect_SafariHistory"));
						Directory.CreateDirectory(folder);
						string htmlPath = Path.Combine(folder, "SafariHistory.html");
						string pdfPath = Path.Combine(folder, "SafariHistory.pdf");
						string csvPath = Path.Combine(folder, "SafariHistory.csv");
						if (isCsv)
						{
							if (this.WriteToCSV(csvPath, headers, rows) == 0)
							{
								this.SuccessNum += rows.Count;
							}
							this.Current += rows.Count;
							this.UpdateRecoverPercent();
							continue;
						}
						if (new ExportHtmlWrapper().ExportMultiColumn(htmlPath, "SafariHistory", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							if (isPdf)
							{
								if (PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
								{
									File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
									this.SuccessNum += rows.Count;
								}
							}
							else
							{
								this.SuccessNum += rows.Count;
							}
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Call history has six columns. Within each SortStr group the newest calls
					// come first. TimeHelper.ToStr gets a null format, so its own default
					// formatting is used.
					if (dataManageType == DataManageType.CallHistory)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Name"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Phone"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_DateTime"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Type"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Attribution"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Duration"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView callView = CollectionViewSource.GetDefaultView(from y in CallVM.Instance.CallFilterList
						where y.IsSelected
						select y);
						callView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						callView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						callView.SortDescriptions.Add(new SortDescription("DateTime", ListSortDirection.Descending));
						foreach (CallModel callModel in callView)
						{
							deletedFlags.Add(callModel.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(callModel.Name);
							row.Add(callModel.Number);
							row.Add(TimeHelper.ToStr(callModel.DateTime, null));
							row.Add(callModel.CallType);
							row.Add(callModel.Location);
							row.Add(callModel.Duration);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("RecoverDevice_DataSelect_CallHistory"));
						Directory.CreateDirectory(folder);
						string htmlPath = Path.Combine(folder, "CallHistory.html");
						string pdfPath = Path.Combine(folder, "CallHistory.pdf");
						string csvPath = Path.Combine(folder, "CallHistory.csv");
						if (isCsv)
						{
							if (this.WriteToCSV(csvPath, headers, rows) == 0)
							{
								this.SuccessNum += rows.Count;
							}
							this.Current += rows.Count;
							this.UpdateRecoverPercent();
							continue;
						}
						if (new ExportHtmlWrapper().ExportMultiColumn(htmlPath, "CallHistory", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							if (isPdf)
							{
								if (PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
								{
									File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
									this.SuccessNum += rows.Count;
								}
							}
							else
							{
								this.SuccessNum += rows.Count;
							}
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// This list is exported with the same six columns, sort order and file
					// handling as call history, but from its own view model and into its own
					// folder.
					if (dataManageType == DataManageType.FaceTime)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Name"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Phone"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_DateTime"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Type"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Attribution"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Duration"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView faceTimeView = CollectionViewSource.GetDefaultView(from y in FaceTimeVM.Instance.FaceTimeFilterList
						where y.IsSelected
						select y);
						faceTimeView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						faceTimeView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						faceTimeView.SortDescriptions.Add(new SortDescription("DateTime", ListSortDirection.Descending));
						foreach (CallModel callModel in faceTimeView)
						{
							deletedFlags.Add(callModel.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(callModel.Name);
							row.Add(callModel.Number);
							row.Add(TimeHelper.ToStr(callModel.DateTime, null));
							row.Add(callModel.CallType);
							row.Add(callModel.Location);
							row.Add(callModel.Duration);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("RecoverDevice_DataSelect_FaceTime"));
						Directory.CreateDirectory(folder);
						string htmlPath = Path.Combine(folder, "FaceTime.html");
						string pdfPath = Path.Combine(folder, "FaceTime.pdf");
						string csvPath = Path.Combine(folder, "FaceTime.csv");
						if (isCsv)
						{
							if (this.WriteToCSV(csvPath, headers, rows) == 0)
							{
								this.SuccessNum += rows.Count;
							}
							this.Current += rows.Count;
							this.UpdateRecoverPercent();
							continue;
						}
						if (new ExportHtmlWrapper().ExportMultiColumn(htmlPath, "FaceTime", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							if (isPdf)
							{
								if (PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
								{
									File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
									this.SuccessNum += rows.Count;
								}
							}
							else
							{
								this.SuccessNum += rows.Count;
							}
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// This call list has five columns, with no location column. It is sorted only
					// by time, newest first, without grouping. It is always written as HTML, to
					// "Viber Call.html", whatever format is chosen.
					if (dataManageType == DataManageType.ViberCall)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Name"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Phone"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_DateTime"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Type"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_Duration"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView viberCallView = CollectionViewSource.GetDefaultView(from y in ViberCallVM.Instance.ViberCallFilterList
						where y.IsSelected
						select y);
						viberCallView.SortDescriptions.Add(new SortDescription("DateTime", ListSortDirection.Descending));
						foreach (ViberCallModel viberCallModel in viberCallView)
						{
							deletedFlags.Add(viberCallModel.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(viberCallModel.Name);
							row.Add(viberCallModel.Number);
							row.Add(TimeHelper.ToStr(viberCallModel.DateTime, null));
							row.Add(viberCallModel.CallType);
							row.Add(viberCallModel.Duration);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_ViberCalls"));
						Directory.CreateDirectory(folder);
						if (new ExportHtmlWrapper().ExportMultiColumn(Path.Combine(folder, "Viber Call.html"), "Viber Call", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							this.SuccessNum += rows.Count;
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Calendar events have nine columns and are sorted newest start time first
					// within SortStr groups. Only HTML, or HTML plus PDF, is produced.
					if (dataManageType == DataManageType.Calendars)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Title"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_StartTime"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_EndTime"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Location"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_URL"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Calendar"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_InvitedPeople"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Attachement"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Note"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView calendarView = CollectionViewSource.GetDefaultView(from y in CalendarVM.Instance.CalendarFilterList
						where y.IsSelected
						select y);
						calendarView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						calendarView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						calendarView.SortDescriptions.Add(new SortDescription("StartTime", ListSortDirection.Descending));
						foreach (CalendarModel calendarModel in calendarView)
						{
							deletedFlags.Add(calendarModel.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(calendarModel.Title);
							row.Add(TimeHelper.ToStr(calendarModel.StartTime, null));
							row.Add(TimeHelper.ToStr(calendarModel.EndTime, null));
							row.Add(calendarModel.Location);
							row.Add(calendarModel.URL);
							row.Add(calendarModel.Calendar);
							row.Add(calendarModel.Invited);
							row.Add(calendarModel.Attachment);
							row.Add(calendarModel.Note);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_Calendar"));
						Directory.CreateDirectory(folder);
						string htmlPath = Path.Combine(folder, "Calendar.html");
						string pdfPath = Path.Combine(folder, "Calendar.pdf");
						if (new ExportHtmlWrapper().ExportMultiColumn(htmlPath, "Calendar", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							if (isPdf)
							{
								if (PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
								{
									File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
									this.SuccessNum += rows.Count;
								}
							}
							else
							{
								this.SuccessNum += rows.Count;
							}
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Reminders are ordered by SortStr and then by latest reminder time. Each row
					// holds title, list, status, flag, time, priority, location, URL, note,
					// images, subtasks and labels, in that order.
					if (dataManageType == DataManageType.Reminders)
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Reminder_Title"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_List"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_Statues"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_FlagMarks"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_ReminderTime"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_Priority"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_Location"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_URL"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_Notes"));
						headers.Add(Components.LanSer.GetString("ListView_Reminder_Image"));
						List<List<string>> rows = new List<List<string>>();
						List<int> deletedFlags = new List<int>();
						ICollectionView reminderView = CollectionViewSource.GetDefaultView(from y in RemindersVM.Instance.ReminderFilterList
						where y.IsSelected
						select y);
						reminderView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						reminderView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						reminderView.SortDescriptions.Add(new SortDescription("ReminderTime", ListSortDirection.Descending));
						foreach (RemindersModel remindersModel in reminderView)
						{
							deletedFlags.Add(remindersModel.IsDeleted ? 1 : 0);
							List<string> row = new List<string>();
							row.Add(remindersModel.Title);
							row.Add(remindersModel.List);
							row.Add(remindersModel.Status);
							row.Add(remindersModel.Flag);
							// A reminder that is not deleted and has no start_date gets an empty
							// time cell. Deleted reminders always show the formatted ReminderTime.
							if (!remindersModel.IsDeleted && string.IsNullOrEmpty(remindersModel.Data.start_date))
							{
								row.Add("");
							}
							else
							{
								row.Add(TimeHelper.ToStr(remindersModel.ReminderTime, null));
							}
							row.Add(remindersModel.Priority);
							row.Add(remindersModel.Location);
							row.Add(remindersModel.URL);
							row.Add(remindersModel.Note);
							// Image paths share one cell, each followed by a newline. A reminder
							// without images gets an empty string.
							string imagesText = string.Empty;
							foreach (string imagePath in remindersModel.ImagesPath)
							{
								imagesText = imagesText + imagePath + "\n";
							}
							row.Add(imagesText);
							row.Add(remindersModel.SubTasks);
							row.Add(remindersModel.Labels);
							rows.Add(row);
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_Reminders"));
						Directory.CreateDirectory(folder);
						string htmlPath = Path.Combine(folder, "Reminder.html");
						string pdfPath = Path.Combine(folder, "Reminder.pdf");
						if (new ExportHtmlWrapper().ExportMultiColumn(htmlPath, "Reminder", isPdf ? "" : searchHelpTip, headers, rows, deletedFlags) == 0)
						{
							if (isPdf)
							{
								if (PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
								{
									File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
									this.SuccessNum += rows.Count;
								}
							}
							else
							{
								this.SuccessNum += rows.Count;
							}
						}
						this.Current += rows.Count;
						this.UpdateRecoverPercent();
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Notes are handed to RecoverNotes with the column headers, a localized folder
					// name, the "Note" file base and the type. This block itself changes neither
					// SuccessNum nor Current.
					if (Equals(DataManageType.Notes, dataManageType))
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Title"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_DateTime"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Note"));
						this.RecoverNotes(isPdf ? "" : searchHelpTip, lineBreak, NoteVM.Instance.NoteFilterList, headers, Components.LanSer.GetString("ListView_Parameter_Notes"), "Note", DataManageType.Notes);
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Calculator records go to RecoverCalculator with three headers: time, formula
					// and result.
					if (Equals(DataManageType.Calculator, dataManageType))
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("Datatime_Tip"));
						headers.Add(Components.LanSer.GetString("CalculationFormula"));
						headers.Add(Components.LanSer.GetString("CalculationResult"));
						this.RecoverCalculator(isPdf ? "" : searchHelpTip, lineBreak, CalculatorVM.Instance.FilterList, headers, Components.LanSer.GetString("CalculatorRecord"), "CalculatorRecord");
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Math notes and call recordings below reuse RecoverNotes with their own
					// lists, folder names and file bases, and the same three headers as notes.
					if (Equals(DataManageType.CalculatorMathNotes, dataManageType))
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Title"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_DateTime"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Note"));
						this.RecoverNotes(isPdf ? "" : searchHelpTip, lineBreak, CalculatorMathNotesVM.Instance.NoteFilterList, headers, Components.LanSer.GetString("CalculatorMathNotes"), "CalculatorMathNotes", DataManageType.CalculatorMathNotes);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (Equals(DataManageType.CallRecording, dataManageType))
					{
						List<string> headers = new List<string>();
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Title"));
						headers.Add(Components.LanSer.GetString("ListView_CallHistory_DateTime"));
						headers.Add(Components.LanSer.GetString("ListView_Calendar_Note"));
						this.RecoverNotes(isPdf ? "" : searchHelpTip, lineBreak, CallRecordingVM.Instance.NoteFilterList, headers, Components.LanSer.GetString("CallRecording"), "CallRecording", DataManageType.CallRecording);
					}
					if (this.StopRecovery)
					{
						break;
					}
					// These seven chat types share one branch. chatTitle starts as the first chat
					// title and is replaced for each other type. It names both the export folder
					// and the PDF document, and an Attachments folder is created under it.
					if (dataManageType == DataManageType.WeChat || dataManageType == DataManageType.Line || dataManageType == DataManageType.WhatsApp || dataManageType == DataManageType.Viber || dataManageType == DataManageType.Instagram || dataManageType == DataManageType.KakaoTalk || Equals(DataManageType.Kik, dataManageType))
					{
						string chatTitle = Components.LanSer.GetString("ListView_Parameter_WeChatMessage");
						if (dataManageType == DataManageType.Line)
						{
							chatTitle = Components.LanSer.GetString("ListView_Parameter_LINEMessage");
						}
						else if (dataManageType == DataManageType.WhatsApp)
						{
							chatTitle = Components.LanSer.GetString("ListView_Parameter_WhatsAppMessage");
						}
						else if (dataManageType == DataManageType.Viber)
						{
							chatTitle = Components.LanSer.GetString("ListView_Parameter_ViberMessages");
						}
						else if (dataManageType == DataManageType.Instagram)
						{
							chatTitle = Components.LanSer.GetString("ListView_Parameter_InstagramMessage");
						}
						else if (dataManageType == DataManageType.KakaoTalk)
						{
							chatTitle = Components.LanSer.GetString("kakaotalk");
						}
						else if (dataManageType == DataManageType.Kik)
						{
							chatTitle = Components.LanSer.GetString("ListView_Parameter_KikMessages");
						}
						List<List<string>> rows = new List<List<string>>();
						List<List<int>> rowStates = new List<List<int>>();
						string chatFolder = Path.Combine(this.FolderToOpen, chatTitle);
						Directory.CreateDirectory(chatFolder);
						string attachmentFolder = Path.Combine(chatFolder, "Attachments");
						Directory.CreateDirectory(attachmentFolder);
						List<ChatVM> selectItems = new List<ChatVM>();
						// Multi-account types walk every account. Each chat that is fully or
						// partly selected is collected. For HTML, StartRecover gets the running
						// SuccessNum and returns the new total, and the output goes to a
						// per-account subfolder numbered from 1. The list is then cleared so the
						// next account starts empty.
						if (dataManageType == DataManageType.WeChat)
						{
							int accountIndex = 1;
							foreach (ChatListVM account in WeChatAccountVM.Instance.AccountFileterList)
							{
								foreach (ChatVM chat in account.FilterItems)
								{
									if (chat.SelectedType != DataSelectedType.UnSelect)
									{
										selectItems.Add(chat);
									}
								}
								if (recoverFormat == RecoverFormat.RF_html)
								{
									this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, Path.Combine(chatFolder, string.Format(Components.LanSer.GetString("ListView_filter_Account"), accountIndex)), selectItems);
									selectItems.Clear();
									accountIndex++;
								}
								else if (isPdf)
								{
									// For PDF, DealWithIMChatSort adds this account's chats to the
									// shared rows and rowStates. The single PDF is written after
									// all accounts are done. Formats other than HTML and PDF
									// produce nothing here.
									this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.WeChat);
								}
							}
						}
						else if (dataManageType == DataManageType.Line)
						{
							int accountIndex = 1;
							foreach (ChatListVM account in LineAccountVM.Instance.AccountFileterList)
							{
								foreach (ChatVM chat in account.FilterItems)
								{
									if (chat.SelectedType != DataSelectedType.UnSelect)
									{
										selectItems.Add(chat);
									}
								}
								if (recoverFormat == RecoverFormat.RF_html)
								{
									this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, Path.Combine(chatFolder, string.Format(Components.LanSer.GetString("ListView_filter_Account"), accountIndex)), selectItems);
									selectItems.Clear();
									accountIndex++;
								}
								else if (isPdf)
								{
									this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.Line);
								}
							}
						}
						else if (dataManageType == DataManageType.WhatsApp)
						{
							// Single-list types read only SelectedChatListVM, the chat list
							// currently selected in their view model. HTML output goes straight
							// into chatFolder without account subfolders.
							WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.ForEach(delegate(ChatVM y)
							{
								if (y.SelectedType != DataSelectedType.UnSelect)
								{
									selectItems.Add(y);
								}
							});
							if (recoverFormat == RecoverFormat.RF_html)
							{
								this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, chatFolder, selectItems);
							}
							else if (isPdf)
							{
								this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.WhatsApp);
							}
						}
						else if (dataManageType == DataManageType.KakaoTalk)
						{
							KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.ForEach(delegate(ChatVM y)
							{
								if (y.SelectedType != DataSelectedType.UnSelect)
								{
									selectItems.Add(y);
								}
							});
							if (recoverFormat == RecoverFormat.RF_html)
							{
								this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, chatFolder, selectItems);
							}
							else if (isPdf)
							{
								this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.KakaoTalk);
							}
						}
						else if (dataManageType == DataManageType.Viber)
						{
							ViberAccountVM.Instance.SelectedChatListVM.FilterItems.ForEach(delegate(ChatVM y)
							{
								if (y.SelectedType != DataSelectedType.UnSelect)
								{
									selectItems.Add(y);
								}
							});
							if (recoverFormat == RecoverFormat.RF_html)
							{
								this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, chatFolder, selectItems);
							}
							else if (isPdf)
							{
								this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.Viber);
							}
						}
						else if (dataManageType == DataManageType.Instagram)
						{
							InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.ForEach(delegate(ChatVM y)
							{
								if (y.SelectedType != DataSelectedType.UnSelect)
								{
									selectItems.Add(y);
								}
							});
							if (recoverFormat == RecoverFormat.RF_html)
							{
								this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, chatFolder, selectItems);
							}
							else if (isPdf)
							{
								this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.Instagram);
							}
						}
						else if (dataManageType == DataManageType.Kik)
						{
							int accountIndex = 1;
							foreach (ChatListVM account in KikAccountVM.Instance.AccountFileterList)
							{
								foreach (ChatVM chat in account.FilterItems)
								{
									if (chat.SelectedType != DataSelectedType.UnSelect)
									{
										selectItems.Add(chat);
									}
								}
								if (recoverFormat == RecoverFormat.RF_html)
								{
									this.SuccessNum = this.StartRecover(this.SuccessNum, chatTitle, Path.Combine(chatFolder, string.Format(Components.LanSer.GetString("ListView_filter_Account"), accountIndex)), selectItems);
									selectItems.Clear();
									accountIndex++;
								}
								else if (isPdf)
								{
									this.DealWithIMChatSort(selectItems, rows, rowStates, attachmentFolder, IMType.Kik);
								}
							}
						}
						// PDF output is one HTML file written by ExportMessages and then
						// converted. Only if both steps succeed are rows.Count items counted as
						// successes.
						if (isPdf)
						{
							string htmlPath = Path.Combine(chatFolder, chatTitle + ".html");
							string pdfPath = Path.Combine(chatFolder, chatTitle + ".pdf");
							if (new ExportHtmlWrapper().ExportMessages(htmlPath, chatTitle, isPdf ? "" : searchHelpTip, rows, rowStates) == 0 && PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
							{
								File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
								this.SuccessNum += rows.Count;
							}
							this.Current += rows.Count;
							// The percent is set directly here. For example, Current 30 and Total
							// 120 give 25.0. Because the division is done in double, a zero Total
							// gives infinity or NaN rather than an exception.
							this.RecoverPercent = (double)this.Current * 100.0 / (double)this.Total;
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// SMS conversations go to their own folder. User.png and Group.png are copied
					// into Attachments because the PDF rows refer to them; copy failures are
					// ignored.
					if (dataManageType == DataManageType.Messages)
					{
						string title = Components.LanSer.GetString("ListView_Parameter_Messages");
						List<List<string>> chatRows = new List<List<string>>();
						List<List<int>> chatStates = new List<List<int>>();
						string messagesFolder = Path.Combine(this.FolderToOpen, title);
						Directory.CreateDirectory(messagesFolder);
						string attachmentFolder = Path.Combine(messagesFolder, "Attachments");
						Directory.CreateDirectory(attachmentFolder);
						string resourceFolder = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Resource");
						try
						{
							this.CopyFile(Path.Combine(resourceFolder, "User.png"), Path.Combine(attachmentFolder, "User.png"), true);
							this.CopyFile(Path.Combine(resourceFolder, "Group.png"), Path.Combine(attachmentFolder, "Group.png"), true);
						}
						catch (Exception)
						{
						}
						// Chats that are fully or partly selected are included. They are grouped
						// by SortStr, and the most recent conversation comes first within each
						// group.
						ICollectionView chatsView = CollectionViewSource.GetDefaultView(from y in MessageVM.Instance.ChatsFileterList
						where y.SelectedType != DataSelectedType.UnSelect
						select y);
						chatsView.GroupDescriptions.Add(new PropertyGroupDescription("SortStr"));
						chatsView.SortDescriptions.Add(new SortDescription("SortStr", ListSortDirection.Ascending));
						chatsView.SortDescriptions.Add(new SortDescription("LastMsgTime", ListSortDirection.Descending));
						if (isPdf)
						{
							foreach (ChatModel chat in chatsView)
							{
								// A PDF chat row is the avatar, the name and two empty cells, then
								// four cells per selected message: time, direction, content and
								// service. rowStates has one entry for the chat plus one per
								// message. For example, three selected messages make 16 cells and
								// 4 states.
								List<string> row = new List<string>();
								List<int> rowStates = new List<int>();
								row.Add((chat.Data.is_group == 1) ? "Group.png" : "User.png");
								// The name from GetMessageName is preferred. The display name is
								// used when that name is null or empty.
								string messageName = this.GetMessageName(chat);
								if (string.IsNullOrEmpty(messageName))
								{
									row.Add(chat.DisplayName);
								}
								else
								{
									row.Add(messageName);
								}
								row.Add("");
								row.Add("");
								rowStates.Add(chat.IsDeleted ? 1 : 0);
								foreach (MessageModel message in chat.Messages)
								{
									if (message.IsSelected)
									{
										row.Add(message.SendTime);
										row.Add(message.IsMine ? "Sent" : "Received");
										if (message.MsgType == MessageContentType.Text || message.MsgType == MessageContentType.Notify || message.MsgType == MessageContentType.Subject)
										{
											// A subject message is written as its Tag, a line
											// break, then the content. Text and notify messages
											// are written as their content only.
											row.Add((message.MsgType == MessageContentType.Subject) ? (message.Tag + lineBreak + message.Content) : message.Content);
										}
										else if (message.MsgType == MessageContentType.Image)
										{
											string fileName = string.Empty;
											string sourcePath = message.Content;
											StructSMSItemMedia media = message.Data as StructSMSItemMedia;
											if (media != null)
											{
												// When the data is a media record, the file name is
												// transfer_name if that is not blank. Otherwise it
												// is the part of filename after the last "/", and
												// the whole name when there is no "/". The copy then
												// reads from media_backup_path.
												fileName = FilePathHelper.ReplaceInvalidChars(string.IsNullOrWhiteSpace(media.transfer_name) ? media.filename.Substring(media.filename.LastIndexOf("/") + 1) : media.transfer_name, "_");
												sourcePath = media.media_backup_path;
											}
											else
											{
												// For other data types the record is serialized with
												// Newtonsoft.Json, and the text between the first
												// pair of quotes after the "transfer_name" key
												// becomes the file name. For example,
												// {"transfer_name":"a.jpg"} yields a.jpg. Without
												// the key, the message id plus ".jpg" is used, or a
												// new GUID plus ".jpg".
												string json = JsonConvert.SerializeObject(message.Data);
												string key = "\"transfer_name\"";
												if (json.Contains(key))
												{
													int keyIndex = json.IndexOf(key);
													if (keyIndex != -1)
													{
														int startQuote = json.IndexOf("\"", keyIndex + key.Length);
														if (startQuote != -1)
														{
															int endQuote = json.IndexOf("\"", startQuote + 1);
															if (endQuote != -1)
															{
																fileName = json.Substring(startQuote + 1, endQuote - startQuote - 1);
															}
														}
													}
												}
												else if (!string.IsNullOrWhiteSpace(message.MsgId))
												{
													fileName = message.MsgId + ".jpg";
												}
												else
												{
													fileName = Guid.NewGuid().ToString() + ".jpg";
												}
												fileName = FilePathHelper.ReplaceInvalidChars(fileName, "_");
											}
											// The cell shows a 160x160 image linked to the file.
											// The relative "Attachments/" path resolves because
											// the HTML file sits in messagesFolder beside that
											// folder. A failed copy is ignored and leaves the link
											// pointing at a missing file.
											string link = "Attachments/" + fileName;
											string html = string.Concat(new string[]
											{
												"<A HREF=\"",
												link,
												"\" target=\"_blank\"><img src=\"",
												link,
												"\" width=\"160\" height=\"160\" align=\"middle\"/></A>"
											});
											row.Add(html);
											try
											{
												this.CopyFile(sourcePath, Path.Combine(attachmentFolder, fileName), true);
											}
											catch (Exception)
											{
											}
										}
										else if (message.MsgType == MessageContentType.Video)
										{
											// Videos are named by the same rules, with ".mov" as
											// the fallback extension. They appear as bracketed
											// file names rather than embedded media.
											string fileName = string.Empty;
											string sourcePath = message.Content;
											StructSMSItemMedia media = message.Data as StructSMSItemMedia;
											if (media != null)
											{
												fileName = FilePathHelper.ReplaceInvalidChars(string.IsNullOrWhiteSpace(media.transfer_name) ? media.filename.Substring(media.filename.LastIndexOf("/") + 1) : media.transfer_name, "_");
												sourcePath = media.media_backup_path;
											}
											else
											{
												string json = JsonConvert.SerializeObject(message.Data);
												string key = "\"transfer_name\"";
												if (json.Contains(key))
												{
													int keyIndex = json.IndexOf(key);
													if (keyIndex != -1)
													{
														int startQuote = json.IndexOf("\"", keyIndex + key.Length);
														if (startQuote != -1)
														{
															int endQuote = json.IndexOf("\"", startQuote + 1);
															if (endQuote != -1)
															{
																fileName = json.Substring(startQuote + 1, endQuote - startQuote - 1);
															}
														}
													}
												}
												else if (!string.IsNullOrWhiteSpace(message.MsgId))
												{
													fileName = message.MsgId + ".mov";
												}
												else
												{
													fileName = Guid.NewGuid().ToString() + ".mov";
												}
												fileName = FilePathHelper.ReplaceInvalidChars(fileName, "_");
											}
											string placeholder = "[" + fileName + "]";
											row.Add(placeholder);
											try
											{
												this.CopyFile(sourcePath, Path.Combine(attachmentFolder, fileName), true);
											}
											catch (Exception)
											{
											}
										}
										else
										{
											row.Add(message.Content);
										}
										// The last cell marks each message as "iMessage" or "SMS"
										// from IsiMessage.
										row.Add(message.IsiMessage ? "iMessage" : "SMS");
										rowStates.Add(message.IsDeleted ? 1 : 0);
									}
								}
								chatRows.Add(row);
								chatStates.Add(rowStates);
							}
							string htmlPath = Path.Combine(messagesFolder, title + ".html");
							string pdfPath = Path.Combine(messagesFolder, title + ".pdf");
							// The count is in conversations, not messages, so SuccessNum and
							// Current grow by the number of chat rows.
							if (new ExportHtmlWrapper().ExportMessages(htmlPath, title, isPdf ? "" : searchHelpTip, chatRows, chatStates) == 0 && PdfGenerator.GeneratePdf(htmlPath, pdfPath, null))
							{
								File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt(2));
								this.SuccessNum += chatRows.Count;
							}
							this.Current += chatRows.Count;
							this.UpdateRecoverPercent();
						}
						else
						{
							// Every non-PDF format goes through RecoverBase. Each selected chat
							// becomes a session with a fresh GUID id. The head image is the first
							// member's thumbnail, or null when there are no members.
							AnalysisChatInfo chatInfo = new AnalysisChatInfo();
							foreach (ChatModel chat in chatsView)
							{
								if (!Equals(DataSelectedType.UnSelect, chat.SelectedType))
								{
									AnalysisChatSessionInfo session = new AnalysisChatSessionInfo();
									session.Title = chat.DisplayName;
									session.SessionType = SessionType.Db;
									session.Id = Guid.NewGuid().ToString();
									session.HeadImg = chat.Data.members.FirstOrDefault<StructSMSMember>()?.thumb_path;
									session.LastTime = chat.LastMsgTime;
									session.IsDelete = chat.IsDeleted;
									foreach (MessageModel message in chat.Messages)
									{
										if (message.IsSelected)
										{
											AnalysisChatMessageInfo messageInfo = new AnalysisChatMessageInfo(AppType.SMS, chat.DisplayName);
											messageInfo.IsMe = message.IsMine;
											// Image and video messages carry their Content as the
											// media path. Every other type is exported as text,
											// and keeps media_backup_path when its data is a media
											// record.
											switch (message.MsgType)
											{
											case MessageContentType.Image:
												messageInfo.ContentType = ChatContentType.Image;
												messageInfo.MediaBackup = message.Content;
												break;
											case MessageContentType.Video:
												messageInfo.ContentType = ChatContentType.Video;
												messageInfo.MediaBackup = message.Content;
												break;
											default:
											{
												messageInfo.ContentType = ChatContentType.Text;
												messageInfo.Content = message.Content;
												StructSMSItemMedia media = message.Data as StructSMSItemMedia;
												if (media != null)
												{
													messageInfo.MediaBackup = media.media_backup_path;
												}
												break;
											}
											}
											// Convert.ToDateTime parses SendTime with the current
											// culture. A string it cannot parse throws, and the
											// outer catch then ends the whole export loop.
											messageInfo.SendTime = Convert.ToDateTime(message.SendTime);
											messageInfo.SendState = (message.IsDeleted ? SendState.Delete : SendState.Normal);
											session.Messages.Add(messageInfo);
											// A fully selected chat shows its own last message. A
											// partly selected chat shows the last message added so
											// far, with media, location and call types replaced by
											// localized labels. Because this runs after each
											// message, the final value comes from the last
											// selected message.
											if (Equals(DataSelectedType.AllSelect, chat.SelectedType))
											{
												session.LastMessage = chat.LastMsgContent;
											}
											else
											{
												AnalysisChatMessageInfo lastMessage = session.Messages.LastOrDefault<AnalysisChatMessageInfo>();
												switch (lastMessage.ContentType)
												{
												case ChatContentType.Image:
												case ChatContentType.Emoji:
												case ChatContentType.LocationText:
													session.LastMessage = Components.LanSer.GetString("ListView_Messages_Image");
													break;
												case ChatContentType.Video:
													session.LastMessage = Components.LanSer.GetString("ListView_Messages_Video");
													break;
												case ChatContentType.VoiceCall:
													session.LastMessage = Components.LanSer.GetString("ListView_Messages_VoiceCall");
													break;
												case ChatContentType.VideoCall:
													session.LastMessage = Components.LanSer.GetString("ListView_Messages_VideoCall");
													break;
												default:
													session.LastMessage = lastMessage.Content;
													break;
												}
											}
										}
									}
									chatInfo.Sessions.Add(session);
								}
							}
							// The HTML file is written at FolderToOpen\title\title.html. Both
							// handlers are attached before StartRecover so that events raised
							// during the export are handled.
							RecoverBase recover = new RecoverBase();
							recover.ChatFileName = Path.Combine(this.FolderToOpen, title, title + ".html");
							recover.ChatPath = messagesFolder;
							recover.HtmlTitle = title;
							recover.ChatDatas = new List<AnalysisChatInfo>
							{
								chatInfo
							};
							recover.RecoverEndEvent += delegate(object sender)
							{
								// When the export ends, the number of sessions is added to both
								// SuccessNum and Current. The ?? 0 covers a missing chat info.
								int sessionCount = recover.ChatDatas.FirstOrDefault<AnalysisChatInfo>()?.Sessions.Count ?? 0;
								this.SuccessNum += sessionCount;
								this.Current += sessionCount;
								this.UpdateRecoverPercent();
							};
							recover.RecoverErrorEvent += delegate(object sender, Exception ex)
							{
								LogUtil.Error(ex.Message, ex);
							};
							JsonUtil.ToJson(recover);
							recover.StartRecover(null);
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Each selected voicemail is copied as its sender name plus ".m4a", with
					// invalid characters replaced. Each item adds one to Current whether or not
					// its copy produced a file.
					if (dataManageType == DataManageType.Voicemails)
					{
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_Voicemail"));
						Directory.CreateDirectory(folder);
						foreach (VoiceMailModel voiceMailModel in from x in VoiceMailVM.Instance.VoiceMailFilterList
						where x.IsSelected
						select x)
						{
							if (this.StopRecovery)
							{
								break;
							}
							string sourcePath = voiceMailModel.Data.media_backup;
							string targetFile = Path.Combine(folder, FilePathHelper.ReplaceInvalidChars(voiceMailModel.Sender + ".m4a", "_"));
							try
							{
								targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
								this.CopyFile(sourcePath, targetFile, true);
							}
							catch (Exception ex)
							{
								base.Logger.Info("Voicemails recover exception: " + ex.Message);
							}
							if (File.Exists(targetFile))
							{
								this.SuccessNum++;
							}
							this.Current++;
							this.UpdateRecoverPercent();
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.MessagesAttachment)
					{
						// Attachment types use the CopyFile overload that takes a target folder
						// and items. Items whose IsChecked is not false are passed in, and this
						// block leaves the counters to that overload.
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_MessageAttachements")), from n in AttachmentsVM.Instance.MessageAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.NotesAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_NoteAttachements")), from n in AttachmentsVM.Instance.NotesAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.CalculatorAttachement)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("CalculatorAttachements")), from n in AttachmentsVM.Instance.CalculatorAttachementItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.CallRecordingAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("CallRecordingAttachment")), from n in AttachmentsVM.Instance.CallRecordingAttachementItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.CalendarsAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_CalendarAttachements")), from n in AttachmentsVM.Instance.CalendarAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.RemindersAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_ReminderAttachements")), from n in AttachmentsVM.Instance.ReminderAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.WhatsAppAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_WhatsAppAttachements")), from n in AttachmentsVM.Instance.WhatsAppAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.KakaoTalkAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("kakaotalk_attachments")), from n in AttachmentsVM.Instance.KakaoTalkAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.ViberAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_ViberAttachements")), from n in AttachmentsVM.Instance.ViberAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.WeChatAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_WeChatAttachements")), from n in AttachmentsVM.Instance.WeChatAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.LineAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_LINEAttachements")), from n in AttachmentsVM.Instance.LineAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.KikAttachment)
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_KikAttachements")), from n in AttachmentsVM.Instance.KikAttachItems
						where n.IsChecked != false
						select n);
					}
					if (this.StopRecovery)
					{
						break;
					}
					// App photos are grouped by source type. A subfolder named after TypeName is
					// created for each type whose IsChecked is not false. Each selected item is
					// copied from its backup_path, which is null when Data is null; the resulting
					// failure is only logged.
					if (dataManageType == DataManageType.AppPhotos)
					{
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_AppPhoto"));
						Directory.CreateDirectory(folder);
						foreach (AppDataVM appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == FileMediaType.AppPhoto).AppTypes)
						{
							if (this.StopRecovery)
							{
								break;
							}
							if (appDataVM.IsChecked != false)
							{
								string typeFolder = Path.Combine(folder, appDataVM.TypeName);
								Directory.CreateDirectory(typeFolder);
								foreach (AttachPhotoModel attachPhotoModel in from AttachPhotoModel x in appDataVM.Items
								where x.IsSelected
								select x)
								{
									if (this.StopRecovery)
									{
										break;
									}
									string sourcePath = attachPhotoModel.Data?.backup_path;
									string targetFile = Path.Combine(typeFolder, FilePathHelper.ReplaceInvalidChars(attachPhotoModel.FileName, "_"));
									try
									{
										targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
										this.CopyFile(sourcePath, targetFile, true);
									}
									catch (Exception ex)
									{
										base.Logger.Info("AppPhotos recover exception: " + ex.Message);
									}
									// Success is judged by the target file existing after the
									// attempt. Current advances once per selected item either way.
									if (File.Exists(targetFile))
									{
										this.SuccessNum++;
									}
									this.Current++;
									this.UpdateRecoverPercent();
								}
							}
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// App videos follow the same per-type folder, copy and counting steps as app
					// photos, under their own localized folder.
					if (dataManageType == DataManageType.AppVideos)
					{
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_AppVideo"));
						Directory.CreateDirectory(folder);
						foreach (AppDataVM appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == FileMediaType.AppVideo).AppTypes)
						{
							if (this.StopRecovery)
							{
								break;
							}
							if (appDataVM.IsChecked != false)
							{
								string typeFolder = Path.Combine(folder, appDataVM.TypeName);
								Directory.CreateDirectory(typeFolder);
								foreach (AttachVideoModel attachVideoModel in from AttachVideoModel x in appDataVM.Items
								where x.IsSelected
								select x)
								{
									if (this.StopRecovery)
									{
										break;
									}
									string sourcePath = attachVideoModel.Data?.backup_path;
									string targetFile = Path.Combine(typeFolder, FilePathHelper.ReplaceInvalidChars(attachVideoModel.FileName, "_"));
									try
									{
										targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
										this.CopyFile(sourcePath, targetFile, true);
									}
									catch (Exception ex)
									{
										base.Logger.Info("AppVideos recover exception: " + ex.Message);
									}
									if (File.Exists(targetFile))
									{
										this.SuccessNum++;
									}
									this.Current++;
									this.UpdateRecoverPercent();
								}
							}
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// App audio files follow the same per-type folder, copy and counting steps.
					if (dataManageType == DataManageType.AppAudios)
					{
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_AppAudio"));
						Directory.CreateDirectory(folder);
						foreach (AppDataVM appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == FileMediaType.AppAudio).AppTypes)
						{
							if (this.StopRecovery)
							{
								break;
							}
							if (appDataVM.IsChecked != false)
							{
								string typeFolder = Path.Combine(folder, appDataVM.TypeName);
								Directory.CreateDirectory(typeFolder);
								foreach (AttachAudioModel attachAudioModel in from AttachAudioModel x in appDataVM.Items
								where x.IsSelected
								select x)
								{
									if (this.StopRecovery)
									{
										break;
									}
									string sourcePath = attachAudioModel.Data?.backup_path;
									string targetFile = Path.Combine(typeFolder, FilePathHelper.ReplaceInvalidChars(attachAudioModel.FileName, "_"));
									try
									{
										targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
										this.CopyFile(sourcePath, targetFile, true);
									}
									catch (Exception ex)
									{
										base.Logger.Info("AppAudios recover exception: " + ex.Message);
									}
									if (File.Exists(targetFile))
									{
										this.SuccessNum++;
									}
									this.Current++;
									this.UpdateRecoverPercent();
								}
							}
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// App documents follow the same per-type folder, copy and counting steps.
					if (dataManageType == DataManageType.AppDocuments)
					{
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_AppDocuments"));
						Directory.CreateDirectory(folder);
						foreach (AppDataVM appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == FileMediaType.AppDocument).AppTypes)
						{
							if (this.StopRecovery)
							{
								break;
							}
							if (appDataVM.IsChecked != false)
							{
								string typeFolder = Path.Combine(folder, appDataVM.TypeName);
								Directory.CreateDirectory(typeFolder);
								foreach (AttachDocumentModel attachDocumentModel in from AttachDocumentModel x in appDataVM.Items
								where x.IsSelected
								select x)
								{
									if (this.StopRecovery)
									{
										break;
									}
									string sourcePath = attachDocumentModel.Data?.backup_path;
									string targetFile = Path.Combine(typeFolder, FilePathHelper.ReplaceInvalidChars(attachDocumentModel.FileName, "_"));
									try
									{
										targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
										this.CopyFile(sourcePath, targetFile, true);
									}
									catch (Exception ex)
									{
										base.Logger.Info("AppDocuments recover exception: " + ex.Message);
									}
									if (File.Exists(targetFile))
									{
										this.SuccessNum++;
									}
									this.Current++;
									this.UpdateRecoverPercent();
								}
							}
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// Voice memos are copied from media_backup and take their Name, with invalid
					// characters replaced, as the file name.
					if (dataManageType == DataManageType.VoiceMemos)
					{
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_VoiceMemos"));
						Directory.CreateDirectory(folder);
						foreach (VoiceMemoModel voiceMemoModel in from x in VoiceMemoVM.Instance.VoiceMemoFilterList
						where x.IsSelected
						select x)
						{
							if (this.StopRecovery)
							{
								break;
							}
							string sourcePath = voiceMemoModel.Data.media_backup;
							string targetFile = Path.Combine(folder, FilePathHelper.ReplaceInvalidChars(voiceMemoModel.Name, "_"));
							try
							{
								targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
								this.CopyFile(sourcePath, targetFile, true);
							}
							catch (Exception ex)
							{
								base.Logger.Info("VoiceMemos recover exception: " + ex.Message);
							}
							if (File.Exists(targetFile))
							{
								this.SuccessNum++;
							}
							this.Current++;
							this.UpdateRecoverPercent();
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					// When JudgeNoDevice() returns true, the whole photo type is skipped in every
					// recovery mode, not only FromDevice.
					if (dataManageType == DataManageType.Photos)
					{
						if (this.JudgeNoDevice())
						{
							continue;
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_Photo"));
						Directory.CreateDirectory(folder);
						foreach (PhotoModel photoModel in from x in PhotoManagerVM.Instance.ListPhotoFileter
						where x.IsSelected
						select x)
						{
							if (this.StopRecovery)
							{
								break;
							}
							// Photos with adjustments are exported from the edited copy. Their
							// file name gets the edited file's extension appended; for example,
							// A.HEIC with a .JPG edit becomes A.HEIC.JPG.
							bool hasAdjustments = Equals(1, photoModel.Data.has_adjustments);
							if (Equals(DataRecoveryMode.FromiTunes, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.FromiCloud, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode))
							{
								string preferredPath = hasAdjustments ? photoModel.Data.mutation_backup_path : photoModel.Data.origin_file_path;
								// For backup-style modes the source is the preferred path if it
								// exists, then other_file_path, then the thumbnail, so a photo
								// without a full copy still produces a file.
								string sourcePath = File.Exists(preferredPath) ? preferredPath : (File.Exists(photoModel.Data.other_file_path) ? photoModel.Data.other_file_path : photoModel.Data.thumb_file_path);
								string targetFile = Path.Combine(folder, FilePathHelper.ReplaceInvalidChars(hasAdjustments ? (photoModel.Data.name + Path.GetExtension(photoModel.Data.mutation_device_path)) : photoModel.Data.name, "_"));
								try
								{
									targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
									this.CopyFile(sourcePath, targetFile, true);
								}
								catch (Exception ex)
								{
									base.Logger.Info("Photo recover exception: " + ex.Message);
								}
								if (File.Exists(targetFile))
								{
									this.SuccessNum++;
								}
							}
							else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
							{
								// The device is checked before and after each copy. If
								// JudgeNoDevice() returns true, the loop stops without advancing
								// Current for that photo.
								if (this.JudgeNoDevice())
								{
									break;
								}
								string devicePath = hasAdjustments ? photoModel.Data.mutation_device_path : photoModel.Data.origin_file_path;
								string targetFile = Path.Combine(folder, hasAdjustments ? (photoModel.Data.name + Path.GetExtension(photoModel.Data.mutation_device_path)) : photoModel.Data.name);
								try
								{
									targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
									// A local copy is used when the path exists on disk. Otherwise
									// the file is exported from the device. A nonzero result or a
									// missing output falls back to the thumbnail.
									if (File.Exists(devicePath))
									{
										this.CopyFile(devicePath, targetFile, true);
									}
									else if (DeviceManager.GetInstance().ExportFileFromDevice(devicePath, targetFile) != 0 || !File.Exists(targetFile))
									{
										if (File.Exists(photoModel.Data.thumb_file_path))
										{
											this.CopyFile(photoModel.Data.thumb_file_path, targetFile, true);
										}
									}
								}
								catch (Exception ex)
								{
									base.Logger.Info("Photo recover exception: " + ex.Message);
								}
								if (this.JudgeNoDevice())
								{
									break;
								}
								if (File.Exists(targetFile))
								{
									this.SuccessNum++;
								}
							}
							// In any other recovery mode neither branch runs. The photo is only
							// counted in Current.
							this.Current++;
							this.UpdateRecoverPercent();
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (dataManageType == DataManageType.PhotoVideo)
					{
						if (this.JudgeNoDevice())
						{
							continue;
						}
						string folder = Path.Combine(this.FolderToOpen, Components.LanSer.GetString("ListView_Parameter_PhotoVideo"));
						Directory.CreateDirectory(folder);
						foreach (PhotoModel photoModel in from x in PhotoVideoManageVM.Instance.ListPhotoVideoFileter
						where x.IsSelected
						select x)
						{
							if (this.StopRecovery)
							{
								break;
							}
							if (Equals(DataRecoveryMode.FromiTunes, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.FromiCloud, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode) || Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode))
							{
								// The source is origin_file_path if it exists, else
								// other_file_path. If neither exists, the thumbnail is used and
								// the name keeps its part before the first dot with the
								// thumbnail's extension, so "clip.MOV" with a .jpg thumbnail
								// becomes "clip.jpg".
								string sourcePath = File.Exists(photoModel.Data.origin_file_path) ? photoModel.Data.origin_file_path : photoModel.Data.other_file_path;
								string fileName = photoModel.Data.name;
								if (!File.Exists(sourcePath))
								{
									sourcePath = photoModel.Data.thumb_file_path;
									string extension = Path.GetExtension(sourcePath);
									fileName = fileName.Split(new char[]
									{
										'.'
									})[0] + extension;
								}
								string targetFile = Path.Combine(folder, FilePathHelper.ReplaceInvalidChars(fileName, "_"));
								try
								{
									targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
									this.CopyFile(sourcePath, targetFile, true);
								}
								catch (Exception ex)
								{
									base.Logger.Info("PhotoVideo recover exception: " + ex.Message);
								}
								if (File.Exists(targetFile))
								{
									this.SuccessNum++;
								}
							}
							else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
							{
								if (this.JudgeNoDevice())
								{
									break;
								}
								// On a device, only origin_file_path is tried, then the device
								// export, then the thumbnail, following the same checks as photos.
								string devicePath = photoModel.Data.origin_file_path;
								string targetFile = Path.Combine(folder, photoModel.Data.name);
								try
								{
									targetFile = DiskHelper.GenerateLoadFileName(targetFile, 0);
									if (File.Exists(devicePath))
									{
										this.CopyFile(devicePath, targetFile, true);
									}
									else if (DeviceManager.GetInstance().ExportFileFromDevice(devicePath, targetFile) != 0 || !File.Exists(targetFile))
									{
										if (File.Exists(photoModel.Data.thumb_file_path))
										{
											this.CopyFile(photoModel.Data.thumb_file_path, targetFile, true);
										}
									}
								}
								catch (Exception ex)
								{
									base.Logger.Info("PhotoVideo recover exception: " + ex.Message);
								}
								if (this.JudgeNoDevice())
								{
									break;
								}
								if (File.Exists(targetFile))
								{
									this.SuccessNum++;
								}
							}
							this.Current++;
							this.UpdateRecoverPercent();
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (Equals(DataManageType.Videos, dataManageType))
					{
						// Videos and music use the CopyFile overload that takes a list of IPreview
						// items, each under its own localized folder.
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("TvVideo")), (from x in VideoManagerVM.Instance.VideoList
						where x.IsSelected
						select (IPreview)x).ToList<IPreview>());
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (Equals(DataManageType.Music, dataManageType))
					{
						this.CopyFile(Path.Combine(this.FolderToOpen, Components.LanSer.GetString("MusicAudio")), (from x in MusicManagerVM.Instance.MusicList
						where x.IsSelected
						select (IPreview)x).ToList<IPreview>());
					}
					if (this.StopRecovery)
					{
						break;
					}
					if (Equals(DataManageType.iCloud, dataManageType))
					{
						// Without a single cloud file, every selected file that exists on disk is
						// copied into FolderToOpen\iCloud\<group>\<type>. The group "iCloudLocal"
						// gets its own localized title; other groups use a title formatted with
						// the group name.
						if (this.iCloudFileModel == null)
						{
							AppMediaFilesVM iCloudItems = AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == FileMediaType.iCloud);
							if (iCloudItems != null)
							{
								string groupFolder = null;
								foreach (AppDataVM appDataVM in iCloudItems.FilterList)
								{
									if (this.StopRecovery)
									{
										break;
									}
									if (!Equals(false, appDataVM.IsChecked))
									{
										// The dictionary maps each group name to its folder within
										// one type, so each group folder is built and created once
										// per type.
										Dictionary<string, string> groupFolders = new Dictionary<string, string>();
										foreach (object item in appDataVM.ItemsFilter)
										{
											if (this.StopRecovery)
											{
												break;
											}
											iCloudFileModel fileModel = item as iCloudFileModel;
											if (fileModel != null && Equals(true, fileModel.IsSelected))
											{
												if (File.Exists(fileModel.Path))
												{
													if (!groupFolders.ContainsKey(fileModel.GroupName))
													{
														string groupTitle = Equals("iCloudLocal", fileModel.GroupName) ? Components.LanSer.GetString("iCloudLocal") : string.Format(Components.LanSer.GetString("iCloudUser"), fileModel.GroupName);
														groupFolder = Path.Combine(new string[]
														{
															this.FolderToOpen,
															Components.LanSer.GetString("iCloud"),
															FilePathHelper.ReplaceInvalidChars(groupTitle, "_"),
															appDataVM.TypeName
														});
														if (!Directory.Exists(groupFolder))
														{
															Directory.CreateDirectory(groupFolder);
														}
														groupFolders.Add(fileModel.GroupName, groupFolder);
													}
													string targetFile = Path.Combine(groupFolders[fileModel.GroupName], FilePathHelper.ReplaceInvalidChars(Path.GetFileName(fileModel.Path), "_"));
													this.CopyFile(fileModel.Path, targetFile, true);
													if (File.Exists(targetFile))
													{
														this.SuccessNum++;
													}
													else
													{
														LogUtil.Info(groupFolder);
													}
												}
												// Current advances for every selected file,
												// including files not found on disk, which are
												// neither copied nor counted as successes.
												this.Current++;
												this.UpdateRecoverPercent();
											}
										}
									}
								}
							}
						}
						else
						{
							if (this.StopRecovery)
							{
								break;
							}
							// A single cloud file resets Total to 1 so the final comparison judges
							// this one file.
							this.Total = 1;
							// The lower-cased extension picks the category folder. The lists are
							// checked in order: documents, images, videos, audios, archives.
							// Anything else goes to "Others".
							string extension = this.iCloudFileModel.Node?.Extension?.ToLower();
							string category = Components.LanSer.GetString("ListView_Document_Others");
							if (CommonVar.Docs.Contains(extension))
							{
								category = Components.LanSer.GetString("ListView_Document_Phone");
							}
							else if (CommonVar.Images.Contains(extension))
							{
								category = Components.LanSer.GetString("ListView_Document_Photos");
							}
							else if (CommonVar.Videos.Contains(extension))
							{
								category = Components.LanSer.GetString("ListView_Document_Videos");
							}
							else if (CommonVar.Audios.Contains(extension))
							{
								category = Components.LanSer.GetString("ListView_Document_Audios");
							}
							else if (CommonVar.Files.Contains(extension))
							{
								category = Components.LanSer.GetString("Archives");
							}
							string folder = Path.Combine(new string[]
							{
								this.FolderToOpen,
								Components.LanSer.GetString("iCloud"),
								category
							});
							if (!Directory.Exists(folder))
							{
								Directory.CreateDirectory(folder);
							}
							if (!File.Exists(this.iCloudFileModel.Path))
							{
								this.Download(this.iCloudFileModel);
							}
							if (File.Exists(this.iCloudFileModel.Path))
							{
								string targetFile = Path.Combine(folder, FilePathHelper.ReplaceInvalidChars(Path.GetFileName(this.iCloudFileModel.Path), "_"));
								this.CopyFile(this.iCloudFileModel.Path, targetFile, true);
								if (File.Exists(targetFile))
								{
									this.SuccessNum++;
								}
							}
							this.Current++;
							this.UpdateRecoverPercent();
						}
					}
					if (this.StopRecovery)
					{
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// Logs the exception that cut the export short. The counts gathered before it are
				// kept for the result below.
				base.Logger.Error("Recover to pc exception: " + ex.Message, ex);
			}
			// ExportFailed runs and FinishFlag is set before the result is worked out, on every
			// path that reaches here.
			this.ExportFailed();
			this.FinishFlag = true;
			// The result is Success when SuccessNum equals Total, Fail when it is 0, and Complete
			// otherwise. For example, 7 of 10 gives Complete. A run with Total 0 and SuccessNum 0
			// meets the first test and gives Success.
			DataRecoverVM.RecoverResult result = DataRecoverVM.RecoverResult.Complete;
			if (this.SuccessNum == this.Total)
			{
				result = DataRecoverVM.RecoverResult.Success;
			}
			else if (this.SuccessNum == 0)
			{
				result = DataRecoverVM.RecoverResult.Fail;
			}
			// The success report is sent for both Success and Complete.
			if (result != DataRecoverVM.RecoverResult.Fail)
			{
				UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRate, GAction.RecoveryPCSuccess, "");
			}
			// The single-file model, right-menu mode and stop flag are cleared so the next export
			// starts in normal mode.
			this.iCloudFileModel = null;
			this.isRightMenuMode = false;
			this.StopRecovery = false;
			// Subscribers get the result before RecoverPercent is set to 100, so during the event
			// they still see the last progress value.
			this.eventRecoverFinish?.Invoke(this, result);
			this.RecoverPercent = 100.0;
			return 0;
		}
    }
}
