/*
 * Turns each media item reported by device analysis into a selectable entry on the recovery
 * data-selection screen. Wrap_eventAnalysisMedia receives one StructMediaData together with an
 * EnumMediaApp value. For media_type 1 it first probes the duration on the calling thread, then
 * does all other work synchronously on the WPF dispatcher thread. App media (photo, video, audio,
 * document) is grouped into AppDataVM children keyed by the last dot-segment of data.type.
 * Message-app and system attachments are grouped into per-source AttachmentsModelVM folders by
 * media_type, with Instagram items also recorded in an InsFileRecordSqliteHelper store. The shared
 * state is the per-source counter fields of this partial class, the AttachmentsVM.Instance
 * collections and the DataManageVM.Instance count rows.
 */
using AccountCenterV3.Services;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using ServiceStack.OrmLite;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.IO;
using TS.Common.Helper;
using TS.Foundation;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Attachments;
using TS.Service;
using UltData.Views.Manager;
using UltData.Enum;
using System.Diagnostics.CodeAnalysis;
using UltData.Helper;
using TSQuestionnaireLib;
using System.IO.Compression;
using TS.Foundation.Message;
using TS.Foundation.Message.iTunesDecrypt;
using UltDataLibs.DataAnalysis;
using UltData.Base;
using static AppService.Component.Components;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, TS.Service.Core.IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
		/// <summary>
		/// Handles one analysed media item. mediaType picks the source bucket and is unboxed to
		/// UltDataLibs.DataAnalysis.EnumMediaApp. data.media_type then picks the kind: 0 photo, 1
		/// audio, 2 video, 3 document, as the model types built in each branch show. The method
		/// returns only after the dispatcher has finished the UI update, so a caller on a worker
		/// thread waits for that time.
		/// </summary>
		public void Wrap_eventAnalysisMedia(object sender, StructMediaData data, System.Enum mediaType)
		{
			// object.Equals compares boxed values, so this matches only when media_type holds 1 as
			// the same boxed type as the int literal. Kind 1 is audio in every switch below, so
			// this runs for audio from any source, app or attachment alike.
			if (object.Equals(1, data.media_type))
			{
				// Duration probing runs here, on the caller's thread and before the dispatcher
				// hop, so any file work it does is not spent on the UI thread. It uses only
				// backup_path and a null second argument.
				DeviceProcessor.Utils.AnalysisUtil.GetDuration(data.backup_path, null);
			}

			// Dispatcher.Invoke is synchronous: the delegate runs on the UI thread that owns the
			// bound collections, and this method blocks until it completes. Every counter
			// increment below happens inside the delegate, so events raised from several threads
			// are applied one at a time through the dispatcher queue.
			Application.Current.Dispatcher.Invoke(new Action(delegate
			{
				// The try wraps the whole switch. Any failure in any branch, such as a missing
				// parent node, a null data.type or a store error in the Instagram branch, is
				// logged with the full item and then rethrown.
				try
				{
					// The cast unboxes mediaType. Enum values with no case below fall out of the
					// switch, and the item changes no counter, collection or count row.
					switch ((UltDataLibs.DataAnalysis.EnumMediaApp)mediaType)
					{
						// App photo branch. The four app cases share one shape: a counter bump, a
						// media_type filter, one AppDataVM child per app-type name under a fixed
						// parent node, then a count update in ThreePartDataTypeItems.
						case UltDataLibs.DataAnalysis.EnumMediaApp.AppPhoto: //app图片
							// Incremented for every AppPhoto event, before the media_type filter
							// below, so it counts events of this bucket rather than the photos
							// actually placed.
							countAppPhoto++;
							// Only media_type 0 items become AttachPhotoModel entries. An AppPhoto
							// event of any other kind leaves the tree, the count row and the check
							// status untouched.
							if (data.media_type == 0)
							{
								// Parent node holding all app photo groups. FirstOrDefault returns
								// null when AppDataItems has no AppPhoto node; the AppTypes access
								// below then throws into the catch block. So that node must exist
								// before analysis events arrive.
								var AppphotoFileAppTypeListItem = AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == UltData.Enum.FileMediaType.AppPhoto);
								AppDataVM appType = null;
								// Index of the last segment after splitting on '.'. For "a.b.c"
								// the split has 3 parts and suffixIndex is 2. A type with no dot
								// gives 1 part and index 0. A null data.type throws here.
								int suffixIndex = data.type.Split(new char[1]
								{
									'.'
								}).Length - 1;
								// typeName is that last segment: "a.b.c" gives "c", "abc" gives
								// "abc", and a trailing dot as in "a.b." gives an empty string.
								// Types that end in the same segment, such as "x.chat" and
								// "y.chat", share one group named "chat".
								System.String typeName = data.type.Split(new char[1]
								{
									'.'
								})[suffixIndex];
								// String.Equals is ordinal and case-sensitive here, so "Chat" and
								// "chat" become two separate groups.
								if (!AppphotoFileAppTypeListItem.AppTypes.Any((AppDataVM x) => x.TypeName.Equals(typeName)))//app类的子类
								{
									// First photo for this type name: a new child group is built
									// with this name and tagged AttachmentsType.Photos.
									appType = new AppDataVM();
									appType.TypeName = typeName;
									appType.AttType = UltData.Enum.AttachmentsType.Photos;
									// One model instance goes into both Items and ItemsFilter, so
									// the full list and the filtered view of the group start out
									// identical and point at the same object.
									var model = new AttachPhotoModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// The group is registered in both AppTypes and FilterList of
									// the parent. The existence check above reads only AppTypes,
									// so both lists have to be added to together to stay in step.
									AppphotoFileAppTypeListItem.AppTypes.Add(appType);
									AppphotoFileAppTypeListItem.FilterList.Add(appType);
								}
								else
								{
									// The Any check above guarantees a match, so appType is not
									// null on this path.
									appType = AppphotoFileAppTypeListItem.AppTypes.FirstOrDefault((AppDataVM x) => x.TypeName.Equals(typeName));
									var model = new AttachPhotoModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// IsChecked is a nullable flag. A fully checked group is set
									// to null, its mixed state, when a new item joins. Unchecked
									// or already mixed groups keep their state.
									if (appType.IsChecked == true)
									{
										appType.IsChecked = null;
									}
								}

								// 更新数据管理对应项数量
								var dataManage = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.AppPhotos);
								// The AppPhotos row may be missing from ThreePartDataTypeItems.
								// Then only the tree and the check status change.
								if (dataManage != null)
								{
									// The row shows the running event counter, not the group's
									// item count. After three AppPhoto events of media_type 0 it
									// reads 3.
									dataManage.TypeDataCount = countAppPhoto;
								}
								// Called after the item and the count are in place, so it works on
								// the updated AppPhotos state.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.AppPhotos);
							}
						break;
						// App video branch. It follows the AppPhoto flow, but filters on
						// media_type 2 and builds AttachVideoModel entries under the AppVideo
						// parent node.
						case UltDataLibs.DataAnalysis.EnumMediaApp.AppVideo: //app视频
							// Counts every AppVideo event, whatever its media_type, before the
							// filter.
							countAppVideo++;
							// Kind 2 is video. AppVideo events of other kinds are dropped from
							// this branch without changing any collection.
							if (data.media_type == 2)
							{
								// Null when AppDataItems has no AppVideo node, which then throws
								// at the AppTypes access below and is caught, logged and rethrown.
								var AppVideoFileAppTypeListItem = AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == UltData.Enum.FileMediaType.AppVideo);
								AppDataVM appType = null;
								// Same last-segment rule as the photo branch. "p.q" gives
								// suffixIndex 1 and type name "q".
								int suffixIndex = data.type.Split(new char[1]
								{
									'.'
								}).Length - 1;
								System.String typeName = data.type.Split(new char[1]
								{
									'.'
								})[suffixIndex];
								// Groups are matched by the exact, case-sensitive type name, as in
								// the photo branch.
								if (!AppVideoFileAppTypeListItem.AppTypes.Any((AppDataVM x) => x.TypeName.Equals(typeName)))//app类的子类
								{
									appType = new AppDataVM();
									appType.TypeName = typeName;
									// New video groups are tagged AttachmentsType.Videos.
									appType.AttType = UltData.Enum.AttachmentsType.Videos;
									// One model shared by the group's full list and filtered list.
									var model = new AttachVideoModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// Registered in both AppTypes and FilterList so that later
									// existence checks and the filter view agree.
									AppVideoFileAppTypeListItem.AppTypes.Add(appType);
									AppVideoFileAppTypeListItem.FilterList.Add(appType);
								}
								else
								{
									// Guaranteed to find the group, because Any matched on the
									// same predicate.
									appType = AppVideoFileAppTypeListItem.AppTypes.FirstOrDefault((AppDataVM x) => x.TypeName.Equals(typeName));
									var model = new AttachVideoModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// A fully checked video group drops to the mixed null state
									// when a new video joins it.
									if (appType.IsChecked == true)
									{
										appType.IsChecked = null;
									}
								}

								// 更新数据管理对应项数量
								var dataManage = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.AppVideos);
								// Looks for the AppVideos row. A missing row skips only the count;
								// the check-status refresh below still runs.
								if (dataManage != null)
								{
									// Assigns the event counter, which also includes AppVideo
									// events whose media_type was not 2.
									dataManage.TypeDataCount = countAppVideo;
								}
								// Refreshes the AppVideos selection state after the new item is in
								// the tree.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.AppVideos);
							}
						break;
						// App audio branch. media_type 1 items reaching here have already had
						// GetDuration run on them at the top of this method, outside the
						// dispatcher.
						case UltDataLibs.DataAnalysis.EnumMediaApp.AppAudio: //app音频
							// Counts every AppAudio event, including those filtered out below.
							countAppAudio++;
							// Kind 1 is audio. Only such items are placed as AttachAudioModel
							// entries.
							if (data.media_type == 1)
							{
								// Parent node for app audio groups. It must exist, or the AppTypes
								// access below throws.
								var AppAudioFileAppTypeListItem = AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == UltData.Enum.FileMediaType.AppAudio);
								AppDataVM appType = null;
								// For "m.n.o" this yields index 2, so the type name is "o".
								int suffixIndex = data.type.Split(new char[1]
								{
									'.'
								}).Length - 1;
								System.String typeName = data.type.Split(new char[1]
								{
									'.'
								})[suffixIndex];
								// Exact, case-sensitive name match against existing audio groups.
								if (!AppAudioFileAppTypeListItem.AppTypes.Any((AppDataVM x) => x.TypeName.Equals(typeName)))//app类的子类
								{
									appType = new AppDataVM();
									appType.TypeName = typeName;
									// New audio groups are tagged AttachmentsType.Audios.
									appType.AttType = UltData.Enum.AttachmentsType.Audios;
									var model = new AttachAudioModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// Both parent lists receive the new group, keeping AppTypes
									// and FilterList aligned.
									AppAudioFileAppTypeListItem.AppTypes.Add(appType);
									AppAudioFileAppTypeListItem.FilterList.Add(appType);
								}
								else
								{
									// Not null here, since Any matched just above.
									appType = AppAudioFileAppTypeListItem.AppTypes.FirstOrDefault((AppDataVM x) => x.TypeName.Equals(typeName));
									var model = new AttachAudioModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// Fully checked becomes mixed when audio is added to an
									// existing group.
									if (appType.IsChecked == true)
									{
										appType.IsChecked = null;
									}
								}

								// 更新数据管理对应项数量
								var dataManage = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.AppAudios);
								// The AppAudios count row is optional; without it only the check
								// status updates.
								if (dataManage != null)
								{
									// Written from the running event counter of this bucket.
									dataManage.TypeDataCount = countAppAudio;
								}
								// Runs after placement so it sees the new audio entry.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.AppAudios);
							}
						break;
						// App document branch. It filters on media_type 3, builds
						// AttachDocumentModel entries and uses the AppDocument parent node.
						case UltDataLibs.DataAnalysis.EnumMediaApp.AppDocument: //app档案
							// Counts every AppDocument event, before the kind filter.
							countAppDocument++;
							// Kind 3 is document. Other kinds arriving under AppDocument are
							// ignored here.
							if (data.media_type == 3)
							{
								// Null if no AppDocument node exists in AppDataItems, which then
								// throws below.
								var AppDocumentFileAppTypeListItem = AttachmentsVM.Instance.AppDataItems.FirstOrDefault((AppMediaFilesVM x) => x.AppmediaType == UltData.Enum.FileMediaType.AppDocument);
								AppDataVM appType = null;
								int suffixIndex = data.type.Split(new char[1]
								{
									'.'
								}).Length - 1;
								// The last dot-segment names the group. "doc" with no dot names a
								// group "doc".
								System.String typeName = data.type.Split(new char[1]
								{
									'.'
								})[suffixIndex];
								// A new group is made only when no existing group has this exact
								// name.
								if (!AppDocumentFileAppTypeListItem.AppTypes.Any((AppDataVM x) => x.TypeName.Equals(typeName)))//app类的子类
								{
									appType = new AppDataVM();
									appType.TypeName = typeName;
									// New document groups are tagged AttachmentsType.Documents.
									appType.AttType = UltData.Enum.AttachmentsType.Documents;
									var model = new AttachDocumentModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// Added to both parent lists together.
									AppDocumentFileAppTypeListItem.AppTypes.Add(appType);
									AppDocumentFileAppTypeListItem.FilterList.Add(appType);
								}
								else
								{
									// The existing group is found on the same predicate that Any
									// just matched.
									appType = AppDocumentFileAppTypeListItem.AppTypes.FirstOrDefault((AppDataVM x) => x.TypeName.Equals(typeName));
									var model = new AttachDocumentModel(data);
									appType.Items.Add(model);
									appType.ItemsFilter.Add(model);
									// A fully checked document group turns mixed when a new
									// document joins.
									if (appType.IsChecked == true)
									{
										appType.IsChecked = null;
									}
								}

								// 更新数据管理对应项数量
								var dataManage = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.AppDocuments);
								// A missing AppDocuments row only skips the count update.
								if (dataManage != null)
								{
									// Running counter of AppDocument events.
									dataManage.TypeDataCount = countAppDocument;
								}
								// Check status is refreshed for the AppDocuments entry after each
								// placed document.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.AppDocuments);
							}
						break;
						// Attachment branches. For each source every event is counted and put into
						// one top-level folder of that source's collection, chosen by media_type:
						// 0 Photos, 1 Audios, 2 Videos, 3 Documents, anything else Others. Folders
						// are created the first time an item of that kind arrives, so a source
						// holds only folders for kinds it actually had.
						case UltDataLibs.DataAnalysis.EnumMediaApp.ViberAttachment: //viber附件
							// Counted before the kind switch. Every kind, unknown ones included,
							// lands in some folder, so this matches the number of Viber items
							// placed.
							countAttViber++;
							// The default arm takes every value outside 0–3, such as 4 or a
							// negative number, so no Viber item is dropped.
							switch(data.media_type)
							{
								// Kind 0: photo, placed in the Photos folder.
								case 0:
									AttachmentsModelVM ViberPhotoTypeItem = null;
									// The model is built from the raw item before its folder is
									// looked up.
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.ViberAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										// Any above guarantees a match, so the folder is not null.
										ViberPhotoTypeItem = AttachmentsVM.Instance.ViberAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// First Viber photo: a Photos folder is created with a
										// label looked up by resource key and a pack-URI icon.
										ViberPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										// Appended at the end, so ViberAttachItems holds folders
										// in the order their first item arrived. An audio followed
										// later by a photo gives Audios before Photos.
										AttachmentsVM.Instance.ViberAttachItems.Add(ViberPhotoTypeItem);
									}
									// The same instance goes into the full list and the filtered
									// list of the folder.
									ViberPhotoTypeItem.Items.Add(vpModel);
									ViberPhotoTypeItem.ItemsFilter.Add(vpModel);
									// Called after the item is in both lists, so the folder's
									// check state reflects it.
									UpdateFolderCheckStatus(ViberPhotoTypeItem);
									break;
								// Kind 1: audio, placed in the Audios folder.
								case 1:
									AttachmentsModelVM ViberAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.ViberAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										// Existing Audios folder, guaranteed by the Any check.
										ViberAudioTypeItem = AttachmentsVM.Instance.ViberAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// First Viber audio creates the Audios folder.
										ViberAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.ViberAttachItems.Add(ViberAudioTypeItem);
									}
									ViberAudioTypeItem.Items.Add(vtModel);
									ViberAudioTypeItem.ItemsFilter.Add(vtModel);
									// Folder check state is refreshed after each added audio.
									UpdateFolderCheckStatus(ViberAudioTypeItem);
									break;
								// Kind 2: video, placed in the Videos folder.
								case 2:
									AttachmentsModelVM ViberVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.ViberAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										ViberVideoTypeItem = AttachmentsVM.Instance.ViberAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// First Viber video creates the Videos folder.
										ViberVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.ViberAttachItems.Add(ViberVideoTypeItem);
									}
									ViberVideoTypeItem.Items.Add(vdModel);
									ViberVideoTypeItem.ItemsFilter.Add(vdModel);
									// Refresh follows the add, as in the other kinds.
									UpdateFolderCheckStatus(ViberVideoTypeItem);
									break;
								// Kind 3: document, placed in the Documents folder.
								case 3:
									AttachmentsModelVM ViberDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.ViberAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										ViberDocTypeItem = AttachmentsVM.Instance.ViberAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// First Viber document creates the Documents folder.
										ViberDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.ViberAttachItems.Add(ViberDocTypeItem);
									}
									ViberDocTypeItem.Items.Add(vdocModel);
									ViberDocTypeItem.ItemsFilter.Add(vdocModel);
									// Check state of the Documents folder is refreshed.
									UpdateFolderCheckStatus(ViberDocTypeItem);
									break;
								// Any other media_type value. Others is the catch-all folder for
								// this source.
								default:
									AttachmentsModelVM ViberOtherDocTypeItem = null;
									// AttachOtherDocModel wraps items whose kind is outside 0–3.
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.ViberAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										ViberOtherDocTypeItem = AttachmentsVM.Instance.ViberAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// First unknown-kind item creates the Others folder.
										ViberOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.ViberAttachItems.Add(ViberOtherDocTypeItem);
									}
									ViberOtherDocTypeItem.Items.Add(voModel);
									ViberOtherDocTypeItem.ItemsFilter.Add(voModel);
									// Check state of the Others folder is refreshed.
									UpdateFolderCheckStatus(ViberOtherDocTypeItem);
									break;
							}
							//用于选择数据下消息的数量统计
							var dataManageViber = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.ViberAttachment);
							// Viber's count row lives in ThreePartDataTypeItems. A missing row
							// skips only the count.
							if (dataManageViber != null)
							{
								// Example: Viber events with media_type 0, 0 and 7 give
								// countAttViber 3, a Photos folder with 2 items and an Others
								// folder with 1.
								dataManageViber.TypeDataCount = countAttViber;
							}
							// Runs once per Viber event, after the folder update.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.ViberAttachment);
							break;
						// Same folder flow as ViberAttachment, but it writes into LineAttachItems
						// and the LineAttachment count row.
						case UltDataLibs.DataAnalysis.EnumMediaApp.LineAttachment: //line附件
							// Every LineAttachment event is counted, whatever its kind.
							countAttLine++;
							// Kinds 0–3 map to fixed folders; the default arm catches the rest.
							switch (data.media_type)
							{
								// Kind 0: Line photo.
								case 0:
									AttachmentsModelVM LinePhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.LineAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										// Not null here, because the Any call on the same
										// predicate matched.
										LinePhotoTypeItem = AttachmentsVM.Instance.LineAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// A Photos folder is created the first time a Line photo
										// appears.
										LinePhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										// Appended in first-arrival order of each kind.
										AttachmentsVM.Instance.LineAttachItems.Add(LinePhotoTypeItem);
									}
									LinePhotoTypeItem.Items.Add(vpModel);
									LinePhotoTypeItem.ItemsFilter.Add(vpModel);
									// Refreshed after both lists hold the item.
									UpdateFolderCheckStatus(LinePhotoTypeItem);
									break;
								// Kind 1: Line audio.
								case 1:
									AttachmentsModelVM LineAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.LineAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										LineAudioTypeItem = AttachmentsVM.Instance.LineAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// First Line audio creates the Audios folder.
										LineAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.LineAttachItems.Add(LineAudioTypeItem);
									}
									LineAudioTypeItem.Items.Add(vtModel);
									LineAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(LineAudioTypeItem);
									break;
								// Kind 2: Line video.
								case 2:
									AttachmentsModelVM LineVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.LineAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										LineVideoTypeItem = AttachmentsVM.Instance.LineAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// First Line video creates the Videos folder.
										LineVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.LineAttachItems.Add(LineVideoTypeItem);
									}
									LineVideoTypeItem.Items.Add(vdModel);
									LineVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(LineVideoTypeItem);
									break;
								// Kind 3: Line document.
								case 3:
									AttachmentsModelVM LineDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.LineAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										LineDocTypeItem = AttachmentsVM.Instance.LineAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// First Line document creates the Documents folder.
										LineDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.LineAttachItems.Add(LineDocTypeItem);
									}
									LineDocTypeItem.Items.Add(vdocModel);
									LineDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(LineDocTypeItem);
									break;
								// Unmatched kinds go to the Line Others folder.
								default:
									AttachmentsModelVM LineOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.LineAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										LineOtherDocTypeItem = AttachmentsVM.Instance.LineAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// First unknown-kind Line item creates the Others folder.
										LineOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.LineAttachItems.Add(LineOtherDocTypeItem);
									}
									LineOtherDocTypeItem.Items.Add(voModel);
									LineOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(LineOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageL = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.LineAttachment);
							// Row lookup in ThreePartDataTypeItems; absent rows are skipped.
							if (dataManageL != null)
							{
								// Example: two Line events of kinds 1 and 2 leave countAttLine at
								// 2, with one item each in Audios and Videos.
								dataManageL.TypeDataCount = countAttLine;
							}
							// Check status is refreshed for LineAttachment on every Line event.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.LineAttachment);
							break;
						// Same folder flow, targeting WhatsAppAttachItems and the
						// WhatsAppAttachment count row.
						case UltDataLibs.DataAnalysis.EnumMediaApp.WhatsAppAttachment: //whatsapp附件
							// Incremented once per WhatsAppAttachment event before the kind
							// switch.
							countAttWhatsApp++;
							// Every kind is placed; the default arm covers values other than 0–3.
							switch (data.media_type)
							{
								// Kind 0: WhatsApp photo.
								case 0:
									AttachmentsModelVM WhatsAppPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.WhatsAppAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										// Existing WhatsApp Photos folder.
										WhatsAppPhotoTypeItem = AttachmentsVM.Instance.WhatsAppAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Created on the first WhatsApp photo.
										WhatsAppPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										// Stored in first-arrival order among WhatsApp folders.
										AttachmentsVM.Instance.WhatsAppAttachItems.Add(WhatsAppPhotoTypeItem);
									}
									WhatsAppPhotoTypeItem.Items.Add(vpModel);
									WhatsAppPhotoTypeItem.ItemsFilter.Add(vpModel);
									// The folder check state now includes the new photo.
									UpdateFolderCheckStatus(WhatsAppPhotoTypeItem);
									break;
								// Kind 1: WhatsApp audio.
								case 1:
									AttachmentsModelVM WhatsAppAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.WhatsAppAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										WhatsAppAudioTypeItem = AttachmentsVM.Instance.WhatsAppAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Created on the first WhatsApp audio.
										WhatsAppAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.WhatsAppAttachItems.Add(WhatsAppAudioTypeItem);
									}
									WhatsAppAudioTypeItem.Items.Add(vtModel);
									WhatsAppAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(WhatsAppAudioTypeItem);
									break;
								// Kind 2: WhatsApp video.
								case 2:
									AttachmentsModelVM WhatsAppVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.WhatsAppAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										WhatsAppVideoTypeItem = AttachmentsVM.Instance.WhatsAppAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Created on the first WhatsApp video.
										WhatsAppVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.WhatsAppAttachItems.Add(WhatsAppVideoTypeItem);
									}
									WhatsAppVideoTypeItem.Items.Add(vdModel);
									WhatsAppVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(WhatsAppVideoTypeItem);
									break;
								// Kind 3: WhatsApp document.
								case 3:
									AttachmentsModelVM WhatsAppDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.WhatsAppAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										WhatsAppDocTypeItem = AttachmentsVM.Instance.WhatsAppAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Created on the first WhatsApp document.
										WhatsAppDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.WhatsAppAttachItems.Add(WhatsAppDocTypeItem);
									}
									WhatsAppDocTypeItem.Items.Add(vdocModel);
									WhatsAppDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(WhatsAppDocTypeItem);
									break;
								// Any other kind goes to the WhatsApp Others folder.
								default:
									AttachmentsModelVM WhatsAppOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.WhatsAppAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										WhatsAppOtherDocTypeItem = AttachmentsVM.Instance.WhatsAppAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Created on the first WhatsApp item with an unlisted
										// kind.
										WhatsAppOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.WhatsAppAttachItems.Add(WhatsAppOtherDocTypeItem);
									}
									WhatsAppOtherDocTypeItem.Items.Add(voModel);
									WhatsAppOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(WhatsAppOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageWa = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.WhatsAppAttachment);
							// A missing WhatsAppAttachment row leaves the count alone but the
							// status below still refreshes.
							if (dataManageWa != null)
							{
								// The row shows the number of WhatsApp events placed so far.
								dataManageWa.TypeDataCount = countAttWhatsApp;
							}
							// Refresh runs after the count is written.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.WhatsAppAttachment);
							break;
						// Same folder flow, into KakaoTalkAttachItems and the KakaoTalkAttachment
						// row.
						case UltDataLibs.DataAnalysis.EnumMediaApp.KakaoTalkAttachment: //kakaotalk附件
							// Counted for every KakaoTalkAttachment event.
							countAttKakaoTalk++;
							// The kind picks the folder; unknown kinds fall to Others.
							switch (data.media_type)
							{
								// Kind 0: KakaoTalk photo.
								case 0:
									AttachmentsModelVM KakaoTalkPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.KakaoTalkAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										KakaoTalkPhotoTypeItem = AttachmentsVM.Instance.KakaoTalkAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on first use for this source.
										KakaoTalkPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										// Appended to KakaoTalkAttachItems in first-arrival order.
										AttachmentsVM.Instance.KakaoTalkAttachItems.Add(KakaoTalkPhotoTypeItem);
									}
									KakaoTalkPhotoTypeItem.Items.Add(vpModel);
									KakaoTalkPhotoTypeItem.ItemsFilter.Add(vpModel);
									UpdateFolderCheckStatus(KakaoTalkPhotoTypeItem);
									break;
								// Kind 1: KakaoTalk audio.
								case 1:
									AttachmentsModelVM KakaoTalkAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.KakaoTalkAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										KakaoTalkAudioTypeItem = AttachmentsVM.Instance.KakaoTalkAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on first use.
										KakaoTalkAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.KakaoTalkAttachItems.Add(KakaoTalkAudioTypeItem);
									}
									KakaoTalkAudioTypeItem.Items.Add(vtModel);
									KakaoTalkAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(KakaoTalkAudioTypeItem);
									break;
								// Kind 2: KakaoTalk video.
								case 2:
									AttachmentsModelVM KakaoTalkVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.KakaoTalkAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										KakaoTalkVideoTypeItem = AttachmentsVM.Instance.KakaoTalkAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on first use.
										KakaoTalkVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.KakaoTalkAttachItems.Add(KakaoTalkVideoTypeItem);
									}
									KakaoTalkVideoTypeItem.Items.Add(vdModel);
									KakaoTalkVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(KakaoTalkVideoTypeItem);
									break;
								// Kind 3: KakaoTalk document.
								case 3:
									AttachmentsModelVM KakaoTalkDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.KakaoTalkAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										KakaoTalkDocTypeItem = AttachmentsVM.Instance.KakaoTalkAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on first use.
										KakaoTalkDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.KakaoTalkAttachItems.Add(KakaoTalkDocTypeItem);
									}
									KakaoTalkDocTypeItem.Items.Add(vdocModel);
									KakaoTalkDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(KakaoTalkDocTypeItem);
									break;
								// Unlisted kinds go to the KakaoTalk Others folder.
								default:
									AttachmentsModelVM KakaoTalkOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.KakaoTalkAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										KakaoTalkOtherDocTypeItem = AttachmentsVM.Instance.KakaoTalkAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on first use.
										KakaoTalkOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.KakaoTalkAttachItems.Add(KakaoTalkOtherDocTypeItem);
									}
									KakaoTalkOtherDocTypeItem.Items.Add(voModel);
									KakaoTalkOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(KakaoTalkOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageKk = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.KakaoTalkAttachment);
							// Looked up in ThreePartDataTypeItems; a missing row is skipped.
							if (dataManageKk != null)
							{
								// Running KakaoTalk event count.
								dataManageKk.TypeDataCount = countAttKakaoTalk;
							}
							// Check status refresh for the KakaoTalkAttachment entry.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.KakaoTalkAttachment);
							break;
						// Instagram branch. Besides the usual folder placement, every item is
						// first inserted into the InsFileRecordSqliteHelper store keyed by
						// backup_path with a MediaType. Photo, audio and video items also bump
						// per-kind counters.
						case UltDataLibs.DataAnalysis.EnumMediaApp.InstagramAttachment: //Instagram附件
							// Counts every Instagram event, across all kinds.
							countAttInstagram++;
							// Each arm writes to the store before touching the UI collections, so
							// a store failure aborts the item before any folder changes.
							switch (data.media_type)
							{
								// Photo: the path is stored as MediaType.Photo before the model is
								// built, so the lookup a few lines down reads a store that already
								// holds this path.
								case 0:
									// 添加到ins剩余文件省去数据库
									SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(data.backup_path, DeviceProcessor.Enums.Interlayers.MediaType.Photo);
									// _insImageNum counts Instagram photos only. Audio and video
									// have their own counters, and documents and unknown kinds
									// have none.
									_insImageNum++;

									AttachmentsModelVM InsPhotoTypeItem = null;
									// Unlike the other sources, the Instagram photo model gets its
									// image source, info record and file name filled in here.
									var vpModel = new AttachPhotoModel(data);
									// ins 加载图片
									vpModel.ImgSource = data.backup_path;
									// ins 图片信息
									vpModel.Info = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(data.backup_path);
									// Info comes from the store lookup by path. If none is found
									// Info is null, and the ?. leaves FileName null as well.
									vpModel.FileName = vpModel.Info?.FileName;
									
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.InstagramAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										// Existing Instagram Photos folder, guaranteed by the Any
										// check.
										InsPhotoTypeItem = AttachmentsVM.Instance.InstagramAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on the first Instagram photo.
										InsPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										AttachmentsVM.Instance.InstagramAttachItems.Add(InsPhotoTypeItem);
									}
									InsPhotoTypeItem.Items.Add(vpModel);
									InsPhotoTypeItem.ItemsFilter.Add(vpModel);
									// Refreshed after the fully populated photo model is in both
									// lists.
									UpdateFolderCheckStatus(InsPhotoTypeItem);
									break;
								// Audio: stored as MediaType.Audio, then placed in the Audios
								// folder.
								case 1:
									// 添加到ins剩余文件省去数据库
									SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(data.backup_path, DeviceProcessor.Enums.Interlayers.MediaType.Audio);
									// Counts Instagram audio items only.
									_insAudioNum++;

									AttachmentsModelVM InsAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.InstagramAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										InsAudioTypeItem = AttachmentsVM.Instance.InstagramAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on the first Instagram audio.
										InsAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.InstagramAttachItems.Add(InsAudioTypeItem);
									}
									InsAudioTypeItem.Items.Add(vtModel);
									InsAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(InsAudioTypeItem);
									break;
								// Video: stored as MediaType.Video, then placed in the Videos
								// folder.
								case 2:
									// 添加到ins剩余文件省去数据库
									SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(data.backup_path, DeviceProcessor.Enums.Interlayers.MediaType.Video);
									// Counts Instagram video items only.
									_insVideoNum++;

									AttachmentsModelVM InsVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.InstagramAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										InsVideoTypeItem = AttachmentsVM.Instance.InstagramAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on the first Instagram video.
										InsVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.InstagramAttachItems.Add(InsVideoTypeItem);
									}
									InsVideoTypeItem.Items.Add(vdModel);
									InsVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(InsVideoTypeItem);
									break;
								// Document: stored as MediaType.Documents and placed in the
								// Documents folder, with no per-kind counter.
								case 3:
									// 添加到ins剩余文件省去数据库
									SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(data.backup_path, DeviceProcessor.Enums.Interlayers.MediaType.Documents);

									AttachmentsModelVM InsDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.InstagramAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										InsDocTypeItem = AttachmentsVM.Instance.InstagramAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on the first Instagram
										// document.
										InsDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.InstagramAttachItems.Add(InsDocTypeItem);
									}
									InsDocTypeItem.Items.Add(vdocModel);
									InsDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(InsDocTypeItem);
									break;
								// Unknown kinds are also stored as MediaType.Documents, while the
								// UI puts them in Others. For example, media_type 5 gives a
								// Documents row in the store and an item in the Others folder.
								default:
									// 添加到ins剩余文件省去数据库
									SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.Insert(data.backup_path, DeviceProcessor.Enums.Interlayers.MediaType.Documents);

									AttachmentsModelVM InsOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.InstagramAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										InsOtherDocTypeItem = AttachmentsVM.Instance.InstagramAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on the first Instagram item of an
										// unlisted kind.
										InsOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.InstagramAttachItems.Add(InsOtherDocTypeItem);
									}
									InsOtherDocTypeItem.Items.Add(voModel);
									InsOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(InsOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageIns = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.InstagramAttachment);
							// InstagramAttachment row lookup in ThreePartDataTypeItems.
							if (dataManageIns != null)
							{
								// Total of all Instagram events, equal to the sum of the per-kind
								// counters plus documents and unknown kinds.
								dataManageIns.TypeDataCount = countAttInstagram;
							}
							// Status refresh after every Instagram item.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.InstagramAttachment);
							break;
						// Same folder flow, into KikAttachItems and the KikAttachment row.
						case UltDataLibs.DataAnalysis.EnumMediaApp.KikAttachment: //kik附件
							// Counted for every KikAttachment event.
							countAttKik++;
							// The kind selects the folder, with Others as the fallback.
							switch (data.media_type)
							{
								// Kind 0: Kik photo.
								case 0:
									AttachmentsModelVM KikPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.KikAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										KikPhotoTypeItem = AttachmentsVM.Instance.KikAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on the first Kik photo.
										KikPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										AttachmentsVM.Instance.KikAttachItems.Add(KikPhotoTypeItem);
									}
									KikPhotoTypeItem.Items.Add(vpModel);
									KikPhotoTypeItem.ItemsFilter.Add(vpModel);
									UpdateFolderCheckStatus(KikPhotoTypeItem);
									break;
								// Kind 1: Kik audio.
								case 1:
									AttachmentsModelVM KikAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.KikAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										KikAudioTypeItem = AttachmentsVM.Instance.KikAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on the first Kik audio.
										KikAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.KikAttachItems.Add(KikAudioTypeItem);
									}
									KikAudioTypeItem.Items.Add(vtModel);
									KikAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(KikAudioTypeItem);
									break;
								// Kind 2: Kik video.
								case 2:
									AttachmentsModelVM KikVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.KikAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										KikVideoTypeItem = AttachmentsVM.Instance.KikAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on the first Kik video.
										KikVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.KikAttachItems.Add(KikVideoTypeItem);
									}
									KikVideoTypeItem.Items.Add(vdModel);
									KikVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(KikVideoTypeItem);
									break;
								// Kind 3: Kik document.
								case 3:
									AttachmentsModelVM KikDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.KikAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										KikDocTypeItem = AttachmentsVM.Instance.KikAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on the first Kik document.
										KikDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.KikAttachItems.Add(KikDocTypeItem);
									}
									KikDocTypeItem.Items.Add(vdocModel);
									KikDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(KikDocTypeItem);
									break;
								// Unlisted kinds go to the Kik Others folder.
								default:
									AttachmentsModelVM KikOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.KikAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										KikOtherDocTypeItem = AttachmentsVM.Instance.KikAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on first use.
										KikOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.KikAttachItems.Add(KikOtherDocTypeItem);
									}
									KikOtherDocTypeItem.Items.Add(voModel);
									KikOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(KikOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageKk2 = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.KikAttachment);
							// This lookup targets the KikAttachment row.
							if (dataManageKk2 != null)
							{
								// Running Kik event count.
								dataManageKk2.TypeDataCount = countAttKik;
							}
							// Refresh for the KikAttachment entry after placement.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.KikAttachment);
							break;
						// Same folder flow, into WeChatAttachItems and the WeChatAttachment row.
						case UltDataLibs.DataAnalysis.EnumMediaApp.WeChatAttachment: //WeChat附件
							// Counted for every WeChatAttachment event.
							countAttWeChat++;
							// Five arms cover 0, 1, 2, 3 and everything else.
							switch (data.media_type)
							{
								// Kind 0: WeChat photo.
								case 0:
									AttachmentsModelVM WeChatPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.WeChatAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										WeChatPhotoTypeItem = AttachmentsVM.Instance.WeChatAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on the first WeChat photo.
										WeChatPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										AttachmentsVM.Instance.WeChatAttachItems.Add(WeChatPhotoTypeItem);
									}
									WeChatPhotoTypeItem.Items.Add(vpModel);
									WeChatPhotoTypeItem.ItemsFilter.Add(vpModel);
									UpdateFolderCheckStatus(WeChatPhotoTypeItem);
									break;
								// Kind 1: WeChat audio.
								case 1:
									AttachmentsModelVM WeChatAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.WeChatAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										WeChatAudioTypeItem = AttachmentsVM.Instance.WeChatAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on the first WeChat audio.
										WeChatAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.WeChatAttachItems.Add(WeChatAudioTypeItem);
									}
									WeChatAudioTypeItem.Items.Add(vtModel);
									WeChatAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(WeChatAudioTypeItem);
									break;
								// Kind 2: WeChat video.
								case 2:
									AttachmentsModelVM WeChatVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.WeChatAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										WeChatVideoTypeItem = AttachmentsVM.Instance.WeChatAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on the first WeChat video.
										WeChatVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.WeChatAttachItems.Add(WeChatVideoTypeItem);
									}
									WeChatVideoTypeItem.Items.Add(vdModel);
									WeChatVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(WeChatVideoTypeItem);
									break;
								// Kind 3: WeChat document.
								case 3:
									AttachmentsModelVM WeChatDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.WeChatAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										WeChatDocTypeItem = AttachmentsVM.Instance.WeChatAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on the first WeChat document.
										WeChatDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.WeChatAttachItems.Add(WeChatDocTypeItem);
									}
									WeChatDocTypeItem.Items.Add(vdocModel);
									WeChatDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(WeChatDocTypeItem);
									break;
								// Unlisted kinds go to the WeChat Others folder.
								default:
									AttachmentsModelVM WeChatOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.WeChatAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										WeChatOtherDocTypeItem = AttachmentsVM.Instance.WeChatAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on first use.
										WeChatOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.WeChatAttachItems.Add(WeChatOtherDocTypeItem);
									}
									WeChatOtherDocTypeItem.Items.Add(voModel);
									WeChatOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(WeChatOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageWechat = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.WeChatAttachment);
							// WeChatAttachment row in ThreePartDataTypeItems; skipped when absent.
							if (dataManageWechat != null)
							{
								// Running WeChat event count.
								dataManageWechat.TypeDataCount = countAttWeChat;
							}
							// Status refresh for the WeChatAttachment entry.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.WeChatAttachment);
							break;
						// Messages attachments follow the same folder flow into
						// MessageAttachItems, but the count row is read from DataTypeItems rather
						// than ThreePartDataTypeItems.
						case UltDataLibs.DataAnalysis.EnumMediaApp.MessagesAttachment: //短信附件
							// Counted for every MessagesAttachment event.
							countAttSMS++;
							// Kinds 0–3 have fixed folders; other values go to Others.
							switch (data.media_type)
							{
								// Kind 0: message photo.
								case 0:
									AttachmentsModelVM SmsPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.MessageAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										SmsPhotoTypeItem = AttachmentsVM.Instance.MessageAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on the first message photo.
										SmsPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										AttachmentsVM.Instance.MessageAttachItems.Add(SmsPhotoTypeItem);
									}
									SmsPhotoTypeItem.Items.Add(vpModel);
									SmsPhotoTypeItem.ItemsFilter.Add(vpModel);
									UpdateFolderCheckStatus(SmsPhotoTypeItem);
									break;
								// Kind 1: message audio.
								case 1:
									AttachmentsModelVM SmsAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.MessageAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										SmsAudioTypeItem = AttachmentsVM.Instance.MessageAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on the first message audio.
										SmsAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.MessageAttachItems.Add(SmsAudioTypeItem);
									}
									SmsAudioTypeItem.Items.Add(vtModel);
									SmsAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(SmsAudioTypeItem);
									break;
								// Kind 2: message video.
								case 2:
									AttachmentsModelVM SmsVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.MessageAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										SmsVideoTypeItem = AttachmentsVM.Instance.MessageAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on the first message video.
										SmsVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.MessageAttachItems.Add(SmsVideoTypeItem);
									}
									SmsVideoTypeItem.Items.Add(vdModel);
									SmsVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(SmsVideoTypeItem);
									break;
								// Kind 3: message document.
								case 3:
									AttachmentsModelVM SmsDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.MessageAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										SmsDocTypeItem = AttachmentsVM.Instance.MessageAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on the first message document.
										SmsDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.MessageAttachItems.Add(SmsDocTypeItem);
									}
									SmsDocTypeItem.Items.Add(vdocModel);
									SmsDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(SmsDocTypeItem);
									break;
								// Unlisted kinds go to the message Others folder.
								default:
									AttachmentsModelVM SmsOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.MessageAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										SmsOtherDocTypeItem = AttachmentsVM.Instance.MessageAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on first use.
										SmsOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.MessageAttachItems.Add(SmsOtherDocTypeItem);
									}
									SmsOtherDocTypeItem.Items.Add(voModel);
									SmsOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(SmsOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageSMS = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.MessagesAttachment);
							// Read from DataTypeItems, the list also used by the Notes, Calendars,
							// Reminders, Calculator and call-recording branches below.
							if (dataManageSMS != null)
							{
								// Running count of message attachment events.
								dataManageSMS.TypeDataCount = countAttSMS;
							}
							// Status refresh for the MessagesAttachment entry.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.MessagesAttachment);
							break;
						// Notes attachments are gated on the backup file existing. File.Exists
						// returns false for a missing file, a null or empty path or an
						// inaccessible location, and then the event is dropped entirely: no
						// counter change, no folder, no status refresh.
						case UltDataLibs.DataAnalysis.EnumMediaApp.NotesAttachment: //备忘录附件
							if (System.IO.File.Exists(data.backup_path) == true)
							{
								// Counted only after the existence check, so this tracks
								// attachments whose file is present.
								countNotesAttachments++;
								// Same kind-to-folder mapping as the other sources, into
								// NotesAttachItems.
								switch (data.media_type)
								{
									// Kind 0: note photo.
									case 0:
										AttachmentsModelVM NoteAttPhotoTypeItem = null;
										var vpModel = new AttachPhotoModel(data);
										//是否在已存在的附件一级类里面找到了照片类
										if (AttachmentsVM.Instance.NotesAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
										{
											NoteAttPhotoTypeItem = AttachmentsVM.Instance.NotesAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
										}
										else
										{
											// Photos folder created on the first existing note
											// photo.
											NoteAttPhotoTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Photos"),
												AttType = UltData.Enum.AttachmentsType.Photos,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
											};
											AttachmentsVM.Instance.NotesAttachItems.Add(NoteAttPhotoTypeItem);
										}
										NoteAttPhotoTypeItem.Items.Add(vpModel);
										NoteAttPhotoTypeItem.ItemsFilter.Add(vpModel);
										UpdateFolderCheckStatus(NoteAttPhotoTypeItem);
										break;
									// Kind 1: note audio.
									case 1:
										AttachmentsModelVM NoteAttAudioTypeItem = null;
										var vtModel = new AttachAudioModel(data);
										//是否在已存在的附件一级类里面找到了音频类
										if (AttachmentsVM.Instance.NotesAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
										{
											NoteAttAudioTypeItem = AttachmentsVM.Instance.NotesAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
										}
										else
										{
											// Audios folder created on first use.
											NoteAttAudioTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Audios"),
												AttType = UltData.Enum.AttachmentsType.Audios,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
											};
											AttachmentsVM.Instance.NotesAttachItems.Add(NoteAttAudioTypeItem);
										}
										NoteAttAudioTypeItem.Items.Add(vtModel);
										NoteAttAudioTypeItem.ItemsFilter.Add(vtModel);
										UpdateFolderCheckStatus(NoteAttAudioTypeItem);
										break;
									// Kind 2: note video.
									case 2:
										AttachmentsModelVM NoteAttVideoTypeItem = null;
										var vdModel = new AttachVideoModel(data);
										//是否在已存在的附件一级类里面找到了视频类
										if (AttachmentsVM.Instance.NotesAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
										{
											NoteAttVideoTypeItem = AttachmentsVM.Instance.NotesAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
										}
										else
										{
											// Videos folder created on first use.
											NoteAttVideoTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Videos"),
												AttType = UltData.Enum.AttachmentsType.Videos,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
											};
											AttachmentsVM.Instance.NotesAttachItems.Add(NoteAttVideoTypeItem);
										}
										NoteAttVideoTypeItem.Items.Add(vdModel);
										NoteAttVideoTypeItem.ItemsFilter.Add(vdModel);
										UpdateFolderCheckStatus(NoteAttVideoTypeItem);
										break;
									// Kind 3: note document.
									case 3:
										AttachmentsModelVM NoteAttDocTypeItem = null;
										var vdocModel = new AttachDocumentModel(data);
										//是否在已存在的附件一级类里面找到了文档类
										if (AttachmentsVM.Instance.NotesAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
										{
											NoteAttDocTypeItem = AttachmentsVM.Instance.NotesAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
										}
										else
										{
											// Documents folder created on first use.
											NoteAttDocTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Phone"),
												AttType = UltData.Enum.AttachmentsType.Documents,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
											};
											AttachmentsVM.Instance.NotesAttachItems.Add(NoteAttDocTypeItem);
										}
										NoteAttDocTypeItem.Items.Add(vdocModel);
										NoteAttDocTypeItem.ItemsFilter.Add(vdocModel);
										UpdateFolderCheckStatus(NoteAttDocTypeItem);
										break;
									// Unlisted kinds go to the Notes Others folder.
									default:
										AttachmentsModelVM NoteAttOtherDocTypeItem = null;
										var voModel = new AttachOtherDocModel(data);
										//是否在已存在的附件一级类里面找到了其他类
										if (AttachmentsVM.Instance.NotesAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
										{
											NoteAttOtherDocTypeItem = AttachmentsVM.Instance.NotesAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
										}
										else
										{
											// Others folder created on first use.
											NoteAttOtherDocTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Others"),
												AttType = UltData.Enum.AttachmentsType.Others,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
											};
											AttachmentsVM.Instance.NotesAttachItems.Add(NoteAttOtherDocTypeItem);
										}
										NoteAttOtherDocTypeItem.Items.Add(voModel);
										NoteAttOtherDocTypeItem.ItemsFilter.Add(voModel);
										UpdateFolderCheckStatus(NoteAttOtherDocTypeItem);
										break;
								}

								// 用于选择数据下消息的数量统计
								var dataManageNote = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.NotesAttachment);
								// NotesAttachment row in DataTypeItems; a missing row skips only
								// the count.
								if (dataManageNote != null)
								{
									// Example: three note events where one path is missing give
									// countNotesAttachments 2 and two placed items.
									dataManageNote.TypeDataCount = countNotesAttachments;
								}
								// Runs only for items that passed the existence check.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.NotesAttachment);
							}
							break;
						// Calendar attachments: same folder flow into CalendarAttachItems, with no
						// file-existence gate and the count row taken from DataTypeItems.
						case UltDataLibs.DataAnalysis.EnumMediaApp.CalendarsAttachment: //日历附件
							// Counted for every CalendarsAttachment event, whether or not its file
							// exists.
							countAttCalendar++;
							// The kind selects the calendar folder; unknown kinds go to Others.
							switch (data.media_type)
							{
								// Kind 0: calendar photo.
								case 0:
									AttachmentsModelVM CalendarPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.CalendarAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										CalendarPhotoTypeItem = AttachmentsVM.Instance.CalendarAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on the first calendar photo.
										CalendarPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										AttachmentsVM.Instance.CalendarAttachItems.Add(CalendarPhotoTypeItem);
									}
									CalendarPhotoTypeItem.Items.Add(vpModel);
									CalendarPhotoTypeItem.ItemsFilter.Add(vpModel);
									UpdateFolderCheckStatus(CalendarPhotoTypeItem);
									break;
								// Kind 1: calendar audio.
								case 1:
									AttachmentsModelVM CalendarAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.CalendarAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										CalendarAudioTypeItem = AttachmentsVM.Instance.CalendarAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on first use.
										CalendarAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.CalendarAttachItems.Add(CalendarAudioTypeItem);
									}
									CalendarAudioTypeItem.Items.Add(vtModel);
									CalendarAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(CalendarAudioTypeItem);
									break;
								// Kind 2: calendar video.
								case 2:
									AttachmentsModelVM CalendarVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.CalendarAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										CalendarVideoTypeItem = AttachmentsVM.Instance.CalendarAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on first use.
										CalendarVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.CalendarAttachItems.Add(CalendarVideoTypeItem);
									}
									CalendarVideoTypeItem.Items.Add(vdModel);
									CalendarVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(CalendarVideoTypeItem);
									break;
								// Kind 3: calendar document.
								case 3:
									AttachmentsModelVM CalendarDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.CalendarAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										CalendarDocTypeItem = AttachmentsVM.Instance.CalendarAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on first use.
										CalendarDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.CalendarAttachItems.Add(CalendarDocTypeItem);
									}
									CalendarDocTypeItem.Items.Add(vdocModel);
									CalendarDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(CalendarDocTypeItem);
									break;
								// Unlisted kinds go to the calendar Others folder.
								default:
									AttachmentsModelVM CalendarOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.CalendarAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										CalendarOtherDocTypeItem = AttachmentsVM.Instance.CalendarAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on first use.
										CalendarOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.CalendarAttachItems.Add(CalendarOtherDocTypeItem);
									}
									CalendarOtherDocTypeItem.Items.Add(voModel);
									CalendarOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(CalendarOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageCalendar = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.CalendarsAttachment);
							// CalendarsAttachment row lookup; skipped when absent.
							if (dataManageCalendar != null)
							{
								// Running calendar attachment count.
								dataManageCalendar.TypeDataCount = countAttCalendar;
							}
							// Status refresh for the CalendarsAttachment entry.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.CalendarsAttachment);
							break;
						// Reminder attachments: same folder flow into ReminderAttachItems, with no
						// existence gate and the count row taken from DataTypeItems.
						case UltDataLibs.DataAnalysis.EnumMediaApp.RemindersAttachment: //提醒事项附件
							// Counted for every RemindersAttachment event.
							countAttReminder++;
							// Kinds 0–3 have their own folders; any other value goes to Others.
							switch (data.media_type)
							{
								// Kind 0: reminder photo.
								case 0:
									AttachmentsModelVM ReminderPhotoTypeItem = null;
									var vpModel = new AttachPhotoModel(data);
									//是否在已存在的附件一级类里面找到了照片类
									if (AttachmentsVM.Instance.ReminderAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
									{
										ReminderPhotoTypeItem = AttachmentsVM.Instance.ReminderAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
									}
									else
									{
										// Photos folder created on the first reminder photo.
										ReminderPhotoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Photos"),
											AttType = UltData.Enum.AttachmentsType.Photos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
										};
										AttachmentsVM.Instance.ReminderAttachItems.Add(ReminderPhotoTypeItem);
									}
									ReminderPhotoTypeItem.Items.Add(vpModel);
									ReminderPhotoTypeItem.ItemsFilter.Add(vpModel);
									UpdateFolderCheckStatus(ReminderPhotoTypeItem);
									break;
								// Kind 1: reminder audio.
								case 1:
									AttachmentsModelVM ReminderAudioTypeItem = null;
									var vtModel = new AttachAudioModel(data);
									//是否在已存在的附件一级类里面找到了音频类
									if (AttachmentsVM.Instance.ReminderAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
									{
										ReminderAudioTypeItem = AttachmentsVM.Instance.ReminderAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
									}
									else
									{
										// Audios folder created on first use.
										ReminderAudioTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Audios"),
											AttType = UltData.Enum.AttachmentsType.Audios,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
										};
										AttachmentsVM.Instance.ReminderAttachItems.Add(ReminderAudioTypeItem);
									}
									ReminderAudioTypeItem.Items.Add(vtModel);
									ReminderAudioTypeItem.ItemsFilter.Add(vtModel);
									UpdateFolderCheckStatus(ReminderAudioTypeItem);
									break;
								// Kind 2: reminder video.
								case 2:
									AttachmentsModelVM ReminderVideoTypeItem = null;
									var vdModel = new AttachVideoModel(data);
									//是否在已存在的附件一级类里面找到了视频类
									if (AttachmentsVM.Instance.ReminderAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
									{
										ReminderVideoTypeItem = AttachmentsVM.Instance.ReminderAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
									}
									else
									{
										// Videos folder created on first use.
										ReminderVideoTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Videos"),
											AttType = UltData.Enum.AttachmentsType.Videos,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
										};
										AttachmentsVM.Instance.ReminderAttachItems.Add(ReminderVideoTypeItem);
									}
									ReminderVideoTypeItem.Items.Add(vdModel);
									ReminderVideoTypeItem.ItemsFilter.Add(vdModel);
									UpdateFolderCheckStatus(ReminderVideoTypeItem);
									break;
								// Kind 3: reminder document.
								case 3:
									AttachmentsModelVM ReminderDocTypeItem = null;
									var vdocModel = new AttachDocumentModel(data);
									//是否在已存在的附件一级类里面找到了文档类
									if (AttachmentsVM.Instance.ReminderAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
									{
										ReminderDocTypeItem = AttachmentsVM.Instance.ReminderAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
									}
									else
									{
										// Documents folder created on first use.
										ReminderDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Phone"),
											AttType = UltData.Enum.AttachmentsType.Documents,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
										};
										AttachmentsVM.Instance.ReminderAttachItems.Add(ReminderDocTypeItem);
									}
									ReminderDocTypeItem.Items.Add(vdocModel);
									ReminderDocTypeItem.ItemsFilter.Add(vdocModel);
									UpdateFolderCheckStatus(ReminderDocTypeItem);
									break;
								// Unlisted kinds go to the reminder Others folder.
								default:
									AttachmentsModelVM ReminderOtherDocTypeItem = null;
									var voModel = new AttachOtherDocModel(data);
									//是否在已存在的附件一级类里面找到了其他类
									if (AttachmentsVM.Instance.ReminderAttachItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
									{
										ReminderOtherDocTypeItem = AttachmentsVM.Instance.ReminderAttachItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
									}
									else
									{
										// Others folder created on first use.
										ReminderOtherDocTypeItem = new AttachmentsModelVM
										{
											TypeName = LanSer.GetString("ListView_Document_Others"),
											AttType = UltData.Enum.AttachmentsType.Others,
											ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
										};
										AttachmentsVM.Instance.ReminderAttachItems.Add(ReminderOtherDocTypeItem);
									}
									ReminderOtherDocTypeItem.Items.Add(voModel);
									ReminderOtherDocTypeItem.ItemsFilter.Add(voModel);
									UpdateFolderCheckStatus(ReminderOtherDocTypeItem);
									break;
							}

							// 用于选择数据下消息的数量统计
							var dataManageReminder = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.RemindersAttachment);
							// RemindersAttachment row lookup in DataTypeItems.
							if (dataManageReminder != null)
							{
								// Running reminder attachment count.
								dataManageReminder.TypeDataCount = countAttReminder;
							}
							// Status refresh for the RemindersAttachment entry.
							UpdateMainCheckStatus(UltData.Enum.DataManageType.RemindersAttachment);
							break;
						// Calculator attachments are gated on File.Exists like Notes. Items whose
						// backup file is absent are skipped without counting.
						case UltDataLibs.DataAnalysis.EnumMediaApp.CalculatorAttachment: //计算器附件
							if (System.IO.File.Exists(data.backup_path) == true)
							{
								// Counted only for items whose file exists.
								countCalculatorAttachments++;
								// Places items into CalculatorAttachementItems by kind.
								switch (data.media_type)
								{
									// Kind 0: calculator photo.
									case 0:
										AttachmentsModelVM PhotoTypeItem = null;
										var vpModel = new AttachPhotoModel(data);
										//是否在已存在的附件一级类里面找到了照片类
										if (AttachmentsVM.Instance.CalculatorAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
										{
											PhotoTypeItem = AttachmentsVM.Instance.CalculatorAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
										}
										else
										{
											// Photos folder created on the first existing
											// calculator photo.
											PhotoTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Photos"),
												AttType = UltData.Enum.AttachmentsType.Photos,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
											};
											AttachmentsVM.Instance.CalculatorAttachementItems.Add(PhotoTypeItem);
										}
										PhotoTypeItem.Items.Add(vpModel);
										PhotoTypeItem.ItemsFilter.Add(vpModel);
										UpdateFolderCheckStatus(PhotoTypeItem);
										break;
									// Kind 1: calculator audio.
									case 1:
										AttachmentsModelVM AudioTypeItem = null;
										var vtModel = new AttachAudioModel(data);
										//是否在已存在的附件一级类里面找到了音频类
										if (AttachmentsVM.Instance.CalculatorAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
										{
											AudioTypeItem = AttachmentsVM.Instance.CalculatorAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
										}
										else
										{
											// Audios folder created on first use.
											AudioTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Audios"),
												AttType = UltData.Enum.AttachmentsType.Audios,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
											};
											AttachmentsVM.Instance.CalculatorAttachementItems.Add(AudioTypeItem);
										}
										AudioTypeItem.Items.Add(vtModel);
										AudioTypeItem.ItemsFilter.Add(vtModel);
										UpdateFolderCheckStatus(AudioTypeItem);
										break;
									// Kind 2: calculator video.
									case 2:
										AttachmentsModelVM VideoTypeItem = null;
										var vdModel = new AttachVideoModel(data);
										//是否在已存在的附件一级类里面找到了视频类
										if (AttachmentsVM.Instance.CalculatorAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
										{
											VideoTypeItem = AttachmentsVM.Instance.CalculatorAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
										}
										else
										{
											// Videos folder created on first use.
											VideoTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Videos"),
												AttType = UltData.Enum.AttachmentsType.Videos,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
											};
											AttachmentsVM.Instance.CalculatorAttachementItems.Add(VideoTypeItem);
										}
										VideoTypeItem.Items.Add(vdModel);
										VideoTypeItem.ItemsFilter.Add(vdModel);
										UpdateFolderCheckStatus(VideoTypeItem);
										break;
									// Kind 3: calculator document.
									case 3:
										AttachmentsModelVM DocTypeItem = null;
										var vdocModel = new AttachDocumentModel(data);
										//是否在已存在的附件一级类里面找到了文档类
										if (AttachmentsVM.Instance.CalculatorAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
										{
											DocTypeItem = AttachmentsVM.Instance.CalculatorAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
										}
										else
										{
											// Documents folder created on first use.
											DocTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Phone"),
												AttType = UltData.Enum.AttachmentsType.Documents,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
											};
											AttachmentsVM.Instance.CalculatorAttachementItems.Add(DocTypeItem);
										}
										DocTypeItem.Items.Add(vdocModel);
										DocTypeItem.ItemsFilter.Add(vdocModel);
										UpdateFolderCheckStatus(DocTypeItem);
										break;
									// Unlisted kinds go to the calculator Others folder.
									default:
										AttachmentsModelVM OtherDocTypeItem = null;
										var voModel = new AttachOtherDocModel(data);
										//是否在已存在的附件一级类里面找到了其他类
										if (AttachmentsVM.Instance.CalculatorAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
										{
											OtherDocTypeItem = AttachmentsVM.Instance.CalculatorAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
										}
										else
										{
											// Others folder created on first use.
											OtherDocTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Others"),
												AttType = UltData.Enum.AttachmentsType.Others,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
											};
											AttachmentsVM.Instance.CalculatorAttachementItems.Add(OtherDocTypeItem);
										}
										OtherDocTypeItem.Items.Add(voModel);
										OtherDocTypeItem.ItemsFilter.Add(voModel);
										UpdateFolderCheckStatus(OtherDocTypeItem);
										break;
								}

								// 用于选择数据下消息的数量统计
								var dataManageCalculatorAttachment = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.CalculatorAttachement);
								// Looks up the DataManageType.CalculatorAttachement row; a missing
								// row is skipped.
								if (dataManageCalculatorAttachment != null)
								{
									// Count of calculator items whose file exists.
									dataManageCalculatorAttachment.TypeDataCount = countCalculatorAttachments;
								}
								// Refresh runs only for items that passed the existence check.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.CalculatorAttachement);
							}
							break;
						// Call-recording attachments are gated on File.Exists as well, and are
						// placed into CallRecordingAttachementItems.
						case UltDataLibs.DataAnalysis.EnumMediaApp.CallRecordingAttachment: //通话录音附件
							if (System.IO.File.Exists(data.backup_path) == true)
							{
								// Counted only when the backup file is present.
								countCallRecordingAttachments++;
								// Same kind-to-folder mapping; audio recordings arrive as kind 1
								// and land in Audios.
								switch (data.media_type)
								{
									// Kind 0: photo in the call-recording source.
									case 0:
										AttachmentsModelVM PhotoTypeItem = null;
										var vpModel = new AttachPhotoModel(data);
										//是否在已存在的附件一级类里面找到了照片类
										if (AttachmentsVM.Instance.CallRecordingAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos))
										{
											PhotoTypeItem = AttachmentsVM.Instance.CallRecordingAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Photos);
										}
										else
										{
											// Photos folder created on first use.
											PhotoTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Photos"),
												AttType = UltData.Enum.AttachmentsType.Photos,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Photo.png"
											};
											AttachmentsVM.Instance.CallRecordingAttachementItems.Add(PhotoTypeItem);
										}
										PhotoTypeItem.Items.Add(vpModel);
										PhotoTypeItem.ItemsFilter.Add(vpModel);
										UpdateFolderCheckStatus(PhotoTypeItem);
										break;
									// Kind 1: audio, the Audios folder.
									case 1:
										AttachmentsModelVM AudioTypeItem = null;
										var vtModel = new AttachAudioModel(data);
										//是否在已存在的附件一级类里面找到了音频类
										if (AttachmentsVM.Instance.CallRecordingAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios))
										{
											AudioTypeItem = AttachmentsVM.Instance.CallRecordingAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Audios);
										}
										else
										{
											// Audios folder created on the first existing
											// recording.
											AudioTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Audios"),
												AttType = UltData.Enum.AttachmentsType.Audios,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Audio.png"
											};
											AttachmentsVM.Instance.CallRecordingAttachementItems.Add(AudioTypeItem);
										}
										AudioTypeItem.Items.Add(vtModel);
										AudioTypeItem.ItemsFilter.Add(vtModel);
										UpdateFolderCheckStatus(AudioTypeItem);
										break;
									// Kind 2: video.
									case 2:
										AttachmentsModelVM VideoTypeItem = null;
										var vdModel = new AttachVideoModel(data);
										//是否在已存在的附件一级类里面找到了视频类
										if (AttachmentsVM.Instance.CallRecordingAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos))
										{
											VideoTypeItem = AttachmentsVM.Instance.CallRecordingAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Videos);
										}
										else
										{
											// Videos folder created on first use.
											VideoTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Videos"),
												AttType = UltData.Enum.AttachmentsType.Videos,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Video.png"
											};
											AttachmentsVM.Instance.CallRecordingAttachementItems.Add(VideoTypeItem);
										}
										VideoTypeItem.Items.Add(vdModel);
										VideoTypeItem.ItemsFilter.Add(vdModel);
										UpdateFolderCheckStatus(VideoTypeItem);
										break;
									// Kind 3: document.
									case 3:
										AttachmentsModelVM DocTypeItem = null;
										var vdocModel = new AttachDocumentModel(data);
										//是否在已存在的附件一级类里面找到了文档类
										if (AttachmentsVM.Instance.CallRecordingAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents))
										{
											DocTypeItem = AttachmentsVM.Instance.CallRecordingAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Documents);
										}
										else
										{
											// Documents folder created on first use.
											DocTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Phone"),
												AttType = UltData.Enum.AttachmentsType.Documents,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Document.png"
											};
											AttachmentsVM.Instance.CallRecordingAttachementItems.Add(DocTypeItem);
										}
										DocTypeItem.Items.Add(vdocModel);
										DocTypeItem.ItemsFilter.Add(vdocModel);
										UpdateFolderCheckStatus(DocTypeItem);
										break;
									// Unlisted kinds go to the call-recording Others folder.
									default:
										AttachmentsModelVM OtherDocTypeItem = null;
										var voModel = new AttachOtherDocModel(data);
										//是否在已存在的附件一级类里面找到了其他类
										if (AttachmentsVM.Instance.CallRecordingAttachementItems.Any((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others))
										{
											OtherDocTypeItem = AttachmentsVM.Instance.CallRecordingAttachementItems.FirstOrDefault((AttachmentsModelVM x) => x.AttType == UltData.Enum.AttachmentsType.Others);
										}
										else
										{
											// Others folder created on first use.
											OtherDocTypeItem = new AttachmentsModelVM
											{
												TypeName = LanSer.GetString("ListView_Document_Others"),
												AttType = UltData.Enum.AttachmentsType.Others,
												ImgSource = "/UltData;component/Themes/Images/Attachments/Other.png"
											};
											AttachmentsVM.Instance.CallRecordingAttachementItems.Add(OtherDocTypeItem);
										}
										OtherDocTypeItem.Items.Add(voModel);
										OtherDocTypeItem.ItemsFilter.Add(voModel);
										UpdateFolderCheckStatus(OtherDocTypeItem);
										break;
								}

								// 用于选择数据下消息的数量统计
								var dataManageCalculatorAttachment = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == UltData.Enum.DataManageType.CallRecordingAttachment);
								// This lookup targets the CallRecordingAttachment row in
								// DataTypeItems.
								if (dataManageCalculatorAttachment != null)
								{
									// Count of call-recording items whose file exists.
									dataManageCalculatorAttachment.TypeDataCount = countCallRecordingAttachments;
								}
								// Status refresh for the CallRecordingAttachment entry.
								UpdateMainCheckStatus(UltData.Enum.DataManageType.CallRecordingAttachment);
							}
							break;
					}
				}
				catch (Exception ex)
				{
					// The whole item is serialized to JSON and logged before the error entry, so
					// the log shows which input failed.
					Logger.Info(DeviceProcessor.Utils.JsonUtil.ToJson(data));
					// The error entry names the mediaType bucket that failed, alongside the
					// exception.
					Logger.Error(string.Format("Wrap_eventAnalysisMedia:{0}", mediaType), ex);

					// Rethrown inside the dispatcher delegate. Dispatcher.Invoke passes it back to
					// the caller of Wrap_eventAnalysisMedia, so the analysis side sees the
					// failure. Changes made before the throw, such as a counter bump or a folder
					// creation, are not rolled back.
					throw ex;
				}
			}));
		}
	}
}
