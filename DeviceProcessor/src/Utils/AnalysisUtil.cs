using System;
using System.Collections.Concurrent;
using System.IO;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Models.Converts;

namespace DeviceProcessor.Utils
{
    /// <summary>
    /// The lookups the chat models read on every access: members by app and id, and the size,
    /// play length and keyframe image of a media file, keyed by its backup path.
    /// </summary>
    public static class AnalysisUtil
    {
        private static readonly ConcurrentDictionary<string, MemberInfo> _members = new ConcurrentDictionary<string, MemberInfo>();
        private static readonly ConcurrentDictionary<string, long> _fileSizes = new ConcurrentDictionary<string, long>();
        private static readonly ConcurrentDictionary<string, long> _durations = new ConcurrentDictionary<string, long>();

        private static string MemberKey(AppType appType, string id) => appType + "|" + id;

        public static void AddOrUpldateMemberInfo(AppType appType, string id, MemberInfo memberInfo)
        {
            if (id == null)
            {
                return;
            }
            _members[MemberKey(appType, id)] = memberInfo;
        }

        public static MemberInfo GetMemberInfo(AppType appType, string id)
        {
            if (id == null)
            {
                return null;
            }
            return _members.TryGetValue(MemberKey(appType, id), out var info) ? info : null;
        }

        /// <summary>
        /// Records what the scan reported for a media file, so that its size and length are known
        /// even when the file itself is not on this computer.
        /// </summary>
        public static void SetFileSizeAndDuration(string path, long fileSize, long durationMilliseconds)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            _fileSizes[path] = fileSize;
            _durations[path] = durationMilliseconds;
        }

        /// <summary>
        /// The recorded size, else the size of the file on disk, else 0.
        /// </summary>
        public static long GetFileSize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return 0;
            }
            if (_fileSizes.TryGetValue(path, out var size))
            {
                return size;
            }
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// The recorded play length in milliseconds, else 0.
        /// </summary>
        public static long GetPlayTotalMilliseconds(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return 0;
            }
            return _durations.TryGetValue(path, out var duration) ? duration : 0;
        }

        /// <summary>
        /// The play length in milliseconds; the callback, when given, receives it too.
        /// </summary>
        public static long GetDuration(string path, Action<long> callback = null)
        {
            long duration = GetPlayTotalMilliseconds(path);
            callback?.Invoke(duration);
            return duration;
        }

        /// <summary>
        /// The keyframe image of a video: the image saved beside it, named after it (or after
        /// <paramref name="id"/>), or null when there is none.
        /// </summary>
        public static string GetVideoImage(string path, string id = null, bool create = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string image = VideoImagePath(path, id);
            if (!File.Exists(image) && create)
            {
                GetVideoFirstFrame(path, image);
            }
            return File.Exists(image) ? image : null;
        }

        /// <summary>
        /// Writes the first frame of a video to <paramref name="image"/>. Decoding video needs the
        /// native media engine, which is not part of this build: no frame is written, and the
        /// answer tells whether an image is already there.
        /// </summary>
        public static bool GetVideoFirstFrame(string video, string image)
        {
            return File.Exists(image);
        }

        private static string VideoImagePath(string path, string id)
        {
            string name = string.IsNullOrEmpty(id) ? Path.GetFileName(path) : id;
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)) ?? string.Empty, name + ".jpg");
        }
    }
}
