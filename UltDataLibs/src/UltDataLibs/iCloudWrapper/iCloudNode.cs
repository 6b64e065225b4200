/*
 * Defines a mutable record for one node, holding a name, two ids, a URL, an extension, a long size
 * and a node type, with no logic beyond storing values.
 */
namespace UltDataLibs.iCloudWrapper
{
	public class iCloudNode
	{
		#region Variables        

		private string mName;        

		private string mId;        

		private string mDownloadId;        

		private string mUrl;        

		private string mExtension;        

		/// <summary>
		/// A long, so sizes above 2,147,483,647 fit. It reads 0 until set, while the strings read
		/// null.
		/// </summary>
		private long mSize;

		private iCloudNodeType mNodeType;

		#endregion

		#region Properties

		public string Name
		{
			set {
				mName = value;
			}
			get {
				return mName;
			}
		}

		public string ID
		{
			set {
				mId = value;
			}
			get {
				return mId;
			}
		}

		public string DownloadID
		{
			set {
				mDownloadId = value;
			}
			get {
				return mDownloadId;
			}
		}

		public string URL
		{
			set {
				mUrl = value;
			}
			get {
				return mUrl;
			}
		}

		public string Extension
		{
			set {
				mExtension = value;
			}
			get {
				return mExtension;
			}
		}

		public long Size
		{
			set {
				mSize = value;
			}
			get {
				return mSize;
			}
		}

		public iCloudNodeType NodeType
		{
			set {
				mNodeType = value;
			}
			get {
				return mNodeType;
			}
		}

		#endregion
	}

}
