/*
 * Takes the record batches and single records that analysis raises for photos, videos, music,
 * notes and call recordings, and turns them into models appended to the matching manager view
 * models. It then refreshes the per-type and per-filter counts. The photo handler adds the batch
 * to running counter fields before DealWithPhotos copies those counters into the data-type
 * entries, so that order must hold. The video and music handlers recount from their full lists on
 * each batch instead of keeping counters. Each handler logs the input as JSON and rethrows if
 * anything fails.
 */
using AppService.VVM;
using DeviceProcessor.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TS.Common.Helper;
using TS.Foundation;
using TS.Foundation.Data.Backup;
using AppService.Core;
using TS.Foundation.Message.iTunesDecrypt;
using CYSAREX.Preview.Enums;
using TS.Service.Core;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.RecoverFromiCloud;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.RecoverFromDevice
{
	public partial class DataSelectVM : ViewModelBase, IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
	{
        public void Wrap_eventAnalysisPhoto(object sender, List<StructPhotoData> data, bool isLast)
		{
			
			try
			{
			
				//备份恢复需要循环每个文件，然后拷贝出来
				if (Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
				{
					foreach (var item in data)
					{
						// A has_adjustments of 1 selects the edited copy: its device path is
						// exported, and its extension is appended to the name. For example, name
						// "IMG_0001" with an edited path ending ".jpeg" gives "IMG_0001.jpeg",
						// placed in the thumbnail's folder.
						var isMutation = Equals(1, item.has_adjustments);
						var originFile = isMutation ? item.mutation_device_path : item.origin_file_path;
						var exportFile = Path.Combine(Path.GetDirectoryName(item.thumb_file_path), isMutation ? item.name + Path.GetExtension(item.mutation_device_path) : item.name);
						try
						{
							exportFile = DiskHelper.GenerateLoadFileName(exportFile);
							var ret = DeviceManager.GetInstance().ExportFileFromDevice(originFile, exportFile);
							// origin_file_path is replaced only when the export returns 0 and the
							// file is really on disk; otherwise the record keeps its device path.
							if (Equals(0, ret) && File.Exists(exportFile))
							{
								item.origin_file_path = exportFile;
							}
						}
						catch (Exception e)
						{
							Logger.Info($"Photo recover exception: {e.Message}");
						}
					}
				}
				// The counters are fields that accumulate across batches, and records whose
				// is_video is neither 0 nor 1 land in none of them. For example, a first batch of
				// 3 photos with 1 deleted sets filters "0", "1" and "2" to 3, 1 and 2.
				countPhotos += data.Count(x => x.is_video == 0);
				countPhotosDelete += data.Count(x => x.is_video == 0 && x.is_deleted == 1);

				countPhotoVideos += data.Count(x => x.is_video == 1);
				countPhotoVideosDelete += data.Count(x => x.is_video == 1 && x.is_deleted == 1);

				// Filter "2" is derived as total minus deleted rather than counted, so it stays
				// consistent with the other two.
				PhotoManagerVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = countPhotos;
				PhotoManagerVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = countPhotosDelete;
				PhotoManagerVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = countPhotos - countPhotosDelete;

				PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = countPhotoVideos;
				PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = countPhotoVideosDelete;
				PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = countPhotoVideos - countPhotoVideosDelete;
				// Both branches make the same call, so the flag has no effect on the result here.
				if (iCloudListVM.Instance.IsScanLocalFile)
				{

					DealWithPhotos(data);
				}

				else
				{

					DealWithPhotos(data);
				}

				// The main check status is refreshed only for the kinds that actually appear in
				// this batch.
				if (data.Count(x => x.is_video == 0) > 0)
				{
					UpdateMainCheckStatus(DataManageType.Photos);
				}
				if (data.Count(x => x.is_video == 1) > 0)
				{
					UpdateMainCheckStatus(DataManageType.PhotoVideo);
				}
			}
			catch (Exception e)
			{
				Logger.Info(data.ToJson());
				Logger.Error("Wrap_eventAnalysisPhoto", e);
				throw e;
			}
		}

		/// <summary>
		/// Splits a batch by is_video into photo and video models and records the running counters
		/// as data-type counts. It relies on the caller having already added the batch to those
		/// counters. It marks both managers as analysis-completed on every call, not only on the
		/// last batch.
		/// </summary>
		private void DealWithPhotos(IEnumerable<StructPhotoData> photos)
		{
			var photosDataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.Photos);
			var phvosDataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == BackupOptionType.PhotoVideo);

			// The models are built once, so Photos and ListPhotoFileter hold the same instances
			// for each record.
			var newModels = photos.Where(x => Equals(0, x.is_video)).Select(x => new PhotoModel(x)).ToList();
			PhotoManagerVM.Instance.Photos.AddRange(newModels);
			PhotoManagerVM.Instance.ListPhotoFileter.AddRange(newModels);

			var vnewModels = photos.Where(x => Equals(1, x.is_video)).Select(x => new PhotoModel(x)).ToList();
			PhotoVideoManageVM.Instance.VideosPhotos.AddRange(vnewModels);
			PhotoVideoManageVM.Instance.ListPhotoVideoFileter.AddRange(vnewModels);

			// Records with other is_video values are not added anywhere; they are only written to
			// the console with their distinct values.
			var others = photos.Where(x => x.is_video != 0 && x.is_video != 1);

			Console.WriteLine($"DealWithPhotos:{others.Count()},is_video:{string.Join(",", others.Select(x => x.is_video).Distinct())}");

			if (photosDataType != null)
			{
				photosDataType.TypeDataCount = countPhotos;
			}
			if (phvosDataType != null)
			{
				phvosDataType.TypeDataCount = countPhotoVideos;
			}
			// Group info is rebuilt after the new models are added so that it includes this batch.
			PhotoManagerVM.Instance.UpdateGroupInfo();
			PhotoVideoManageVM.Instance.UpdateGroupInfo();
			PhotoManagerVM.Instance.IsAnalysisCompleted = true;
			PhotoVideoManageVM.Instance.IsAnalysisCompleted = true;
		}

		public void Wrap_eventAnalysisVideos(object sender, List<StructPhotoData> data, bool isLast)
		{
			try
			{
				// Without the export flag the whole batch is ignored, so neither lists nor counts
				// change.
				if (!m_bHaveExportTvVideos)
				{
					return;
				}
				// The data-type entry is looked up by SwitchType; if it is absent, the batch is
				// dropped before any model is built.
				var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => Equals(DataManageType.Videos, x.SwitchType));
				if (dataType == null)
				{
					return;
				}
				var newModels = new List<VideoInfo>();
				foreach (var item in data)
				{
					// origin_file_id is appended to the name as its suffix, the same value the
					// music handler stores as Ext.
					newModels.Add(new VideoInfo
					{
						Path = item.origin_file_path,
						FileName = item.name + item.origin_file_id,//文件名还是要带后缀
						FileSize = item.filesize,
						PreviewImage = AnalysisUtil.GetVideoImage(item.origin_file_path, item.origin_file_id, true),
						Type = FileType.Video,
						Duration = item.duration,
					});
				}

				VideoManagerVM.Instance.VideoList.AddRange(newModels);
				VideoManagerVM.Instance.Videos.AddRange(newModels);
				// Counts come from the whole VideoList after the append, so they always reflect
				// all batches received so far.
				dataType.TypeDataCount = VideoManagerVM.Instance.VideoList.Count;

				foreach (var filterModel in VideoManagerVM.Instance.FiltersItems)
				{
					// Filter types other than "0", "1" and "2" keep their previous count.
					switch (filterModel.FilterType)
					{
						case "0":
							filterModel.FilterCount = VideoManagerVM.Instance.VideoList.Count;
							break;
						case "1":
							filterModel.FilterCount = VideoManagerVM.Instance.VideoList.Count(x => x.IsDeleted);
							break;
						case "2":
							filterModel.FilterCount = VideoManagerVM.Instance.VideoList.Count(x => x.IsDeleted == false);
							break;
					}
				}
				UpdateMainCheckStatus(DataManageType.Videos);
			}
			catch (Exception e)
			{
				Logger.Info(data.ToJson());
				Logger.Error("Wrap_eventAnalysisVideos", e);
				throw e;
			}
		}

		public void Wrap_eventAnalysisMusic(object sender, List<StructPhotoData> data, bool isLast)
		{
			try
			{
				// As with videos, music batches are discarded entirely unless the music export
				// flag is set.
				if (!m_bHaveExportMusic)
				{
					return;
				}
				var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => Equals(DataManageType.Music, x.SwitchType));
				if (dataType == null)
				{
					return;
				}
				var newModels = new List<MusicInfo>();
				foreach (var item in data)
				{
					newModels.Add(new MusicInfo
					{
						Path = item.origin_file_path,
						FileName = item.name + item.origin_file_id,//bin文件需要加上后缀，不然会拷贝出错
						FileSize = item.filesize,
						Type = FileType.Audio,
						Duration = item.duration,
						Album = item.Album,
						Artist = item.Artist,
						Ext = item.origin_file_id
					});
				}

				MusicManagerVM.Instance.MusicList.AddRange(newModels);
				MusicManagerVM.Instance.Musics.AddRange(newModels);
				// The music data-type count and the filters are recomputed over the full
				// MusicList, including earlier batches.
				dataType.TypeDataCount = MusicManagerVM.Instance.MusicList.Count;

				foreach (var filterModel in MusicManagerVM.Instance.FiltersItems)
				{
					switch (filterModel.FilterType)
					{
						case "0":
							filterModel.FilterCount = MusicManagerVM.Instance.MusicList.Count;
							break;
						case "1":
							filterModel.FilterCount = MusicManagerVM.Instance.MusicList.Count(x => x.IsDeleted);
							break;
						case "2":
							filterModel.FilterCount = MusicManagerVM.Instance.MusicList.Count(x => x.IsDeleted == false);
							break;
					}
				}
				UpdateMainCheckStatus(DataManageType.Music);
			}
			catch (Exception e)
			{
				Logger.Info(data.ToJson());
				Logger.Error("Wrap_eventAnalysisMusic", e);
				throw e;
			}
		}

		/// <summary>
		/// Handles one note per call: it bumps countNotes and adds the same model instance to both
		/// the item list and the filter list.
		/// </summary>
		public void Wrap_eventAnalysisNote(object sender, StructNoteData data)
		{
			try
			{
				var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => Equals(DataManageType.Notes, x.SwitchType));
				if (dataType == null)
				{
					return;
				}
				countNotes++;
				var newModel = new NoteModel(data);

				NoteVM.Instance.Items.Add(newModel);
				NoteVM.Instance.NoteFilterList.Add(newModel);
				dataType.TypeDataCount = countNotes;

				NoteVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = countNotes;
				// The deleted and kept counts are rescanned over all Items on every note, while
				// the total uses the running counter.
				NoteVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = NoteVM.Instance.Items.Count(x => x.IsDeleted == true);
				NoteVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = NoteVM.Instance.Items.Count(x => x.IsDeleted == false);
				UpdateMainCheckStatus(DataManageType.Notes);
			}
			catch (Exception e)
			{
				Logger.Info(data.ToJson());
				Logger.Error("Wrap_eventAnalysisNote", e);
				throw e;
			}
		}
		/// <summary>
		/// Mirrors the note handler but fills the call-recording view model and its own counter,
		/// countCallRecording.
		/// </summary>
		internal void Wrap_eventAnalysisCallRecording(object sender, StructNoteData data)
		{
			try
			{
				var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => Equals(DataManageType.CallRecording, x.SwitchType));
				if (dataType == null)
				{
					return;
				}
				countCallRecording++;
				var newModel = new NoteModel(data);
				// The title comes from the first item with non-empty additional_indexable_text.
				// When there is none, the title NoteModel built from the data is kept.
				var title = data.items.FirstOrDefault(x => !string.IsNullOrEmpty(x.additional_indexable_text))?.additional_indexable_text;
				if (!string.IsNullOrEmpty(title))
				{
					newModel.Title = title;
				}
				CallRecordingVM.Instance.Items.Add(newModel);
				CallRecordingVM.Instance.NoteFilterList.Add(newModel);
				// The type count is the running counter of records received, not a count taken
				// from Items.
				dataType.TypeDataCount = countCallRecording;

				CallRecordingVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = countCallRecording;
				CallRecordingVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = CallRecordingVM.Instance.Items.Count(x => x.IsDeleted == true);
				CallRecordingVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = CallRecordingVM.Instance.Items.Count(x => x.IsDeleted == false);
				UpdateMainCheckStatus(DataManageType.CallRecording);
			}
			catch (Exception e)
			{
				Logger.Info(data.ToJson());
				Logger.Error("Wrap_eventAnalysisCallRecording", e);
				throw e;
			}
		}
	}
}
