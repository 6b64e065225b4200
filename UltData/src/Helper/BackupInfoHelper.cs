/*
 * Reads the metadata of a device backup folder from its Manifest.plist, or from
 * Snapshot\Manifest.plist when the root has none, and from Info.plist, then keeps the values for
 * the getters. Parse clears every field, stores the folder and reads Manifest before Info, so a
 * "Last Backup Date" in Info.plist replaces the Manifest "Date". Parse's return value comes from
 * the Manifest step alone. The backup size is not in either plist: UpdateBackupSize measures the
 * folder on disk when asked.
 */
using TS.Common.Helper;
using System.IO;
using TS.Common;
using TS.Common.PList;
using TS.Common.PList.Nodes;
using UltDataLibs.JsonAnalysis;

namespace UltData.Helper
{
	public class BackupInfoHelper
	{
		public BackupInfoHelper()
		{
			Reset();
		}

		/// <summary>
		/// m_Options goes back to uint.MaxValue, not 0, the same default as its field initializer,
		/// so a parsed Options of 0 stays distinct from no value.
		/// </summary>
		public void Reset()
		{
			m_Path = "";
			m_Version = "";
			m_Name = "";
			m_Display = "";
			m_Phone = "";
			m_ProductType = "";
			m_ProductVersion = "";
			m_SerialNumber = "";
			m_uuid = "";
			m_Date = new System.DateTime();
			m_Size = 0;
			m_Options = uint.MaxValue;
			m_IsEncrypted = false;
			m_IsCustomized = false;
		}

		/// <summary>
		/// A null or empty path returns false before Reset, so the values of the previous parse
		/// stay readable. The result of ParseInfoPlist is ignored: it still runs when the Manifest
		/// step fails.
		/// </summary>
		public bool Parse(string localPath)
		{
			if (string.IsNullOrEmpty(localPath))
			{
				return false;
			}
			// Clearing first keeps values from an earlier backup from surviving when this backup's
			// plists lack a key.
			Reset();
			m_Path = localPath;
			bool result = ParseManifestPlist();
			ParseInfoPlist();
			return result;
		}

		public string GetPath()
		{
			return m_Path;
		}

		public string GetVersion()
		{
			return m_Version;
		}

		public string GetName()
		{
			return m_Name;
		}

		public string GetDisplay()
		{
			return m_Display;
		}

		public System.DateTime GetDate()
		{
			return m_Date;
		}

		public string GetPhone()
		{
			return m_Phone;
		}

		public string GetProductType()
		{
			return m_ProductType;
		}

		public string GetProductVersion()
		{
			return m_ProductVersion;
		}

		public string GetSerial()
		{
			return m_SerialNumber;
		}

		public string GetUuid()
		{
			return m_uuid;
		}

		public bool IsEncrypted()
		{
			return m_IsEncrypted;
		}

		public bool IsCustomized()
		{
			return m_IsCustomized;
		}

		public uint GetOptions()
		{
			return m_Options;
		}

		/// <summary>
		/// The folder is measured only while m_Size is 0 or less; once a positive size is stored,
		/// later calls reuse it until Reset. The method returns true in every case.
		/// </summary>
		public bool UpdateBackupSize()
		{
			if (m_Size <= 0)
			{
				m_Size = DiskHelper.GetFolderSize(m_Path);
			}
			return true;
		}

		public long GetSize()
		{
			return m_Size;
		}

		/// <summary>
		/// Any exception while opening or loading the file leaves dn null and the result false. A
		/// root that is not a dictionary also fails, because the cast throws inside the try. The
		/// result becomes true once the Lockdown branch is entered, whichever of its keys are
		/// present.
		/// </summary>
		public bool ParseManifestPlist()
		{
			FileStream fs = null;
			bool result = false;
			string strPath = Path.Combine(m_Path, "Manifest.plist");
			bool found = File.Exists(strPath);
			if (!found)
			{
				strPath = Path.Combine(m_Path, "Snapshot", "Manifest.plist");
				found = File.Exists(strPath);
			}
			if (found)
			{
				DictionaryNode dn = null;
				try
				{
					// FileShare.ReadWrite lets the plist be read while another process still has
					// it open for writing.
					fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					dn = (DictionaryNode)PList.Load(fs);
				}
				catch (System.Exception)
				{
				}
				if (dn != null)
				{
					PNode pVal;
					// This date can be replaced afterwards by Info.plist's "Last Backup Date".
					if (dn.TryGetValue("Date", out pVal) && pVal != null)
					{
						DateNode dateNode = (DateNode)pVal;
						m_Date = dateNode.Value;
					}
					if (dn.TryGetValue("IsEncrypted", out pVal) && pVal != null)
					{
						BooleanNode isEnc = (BooleanNode)pVal;
						if (isEnc != null)
						{
							m_IsEncrypted = isEnc.Value;
						}
					}
					if (dn.TryGetValue("Lockdown", out pVal) || pVal != null)
					{
						DictionaryNode lockdown = (DictionaryNode)pVal;
						if (lockdown.TryGetValue("BuildVersion", out pVal) && pVal != null)
						{
							StringNode strNode = (StringNode)pVal;
							m_Version = strNode.Value;
						}
						if (lockdown.TryGetValue("DeviceName", out pVal) && pVal != null)
						{
							// DeviceName fills both the name and the display text, so the two
							// start out equal.
							StringNode strNode = (StringNode)pVal;
							m_Name = strNode.Value;
							m_Display = strNode.Value;
						}
						if (lockdown.TryGetValue("ProductType", out pVal) && pVal != null)
						{
							StringNode strNode = (StringNode)pVal;
							m_ProductType = strNode.Value;
						}
						if (lockdown.TryGetValue("ProductVersion", out pVal) && pVal != null)
						{
							StringNode strNode = (StringNode)pVal;
							m_ProductVersion = strNode.Value;
						}
						if (lockdown.TryGetValue("SerialNumber", out pVal) && pVal != null)
						{
							StringNode strNode = (StringNode)pVal;
							m_SerialNumber = strNode.Value;
						}
						if (lockdown.TryGetValue("UniqueDeviceID", out pVal) && pVal != null)
						{
							StringNode strNode = (StringNode)pVal;
							m_uuid = strNode.Value;
						}
						result = true;
					}
				}
			}
			// The stream is closed only here, after the dictionary has been read; when no file was
			// found, fs is still null.
			if (fs != null)
			{
				fs.Dispose();
				fs = null;
			}
			return result;
		}

		/// <summary>
		/// Follows the same open-and-load pattern as the Manifest step, but only in the root, with
		/// no Snapshot fallback. It returns true whenever the root dictionary loads, even if it
		/// holds none of these keys.
		/// </summary>
		public bool ParseInfoPlist()
		{
			FileStream fs = null;
			bool result = false;
			string strPath = Path.Combine(m_Path, "Info.plist");
			if (File.Exists(strPath))
			{
				DictionaryNode dn = null;
				try
				{
					fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					dn = (DictionaryNode)PList.Load(fs);
				}
				catch (System.Exception)
				{
				}
				if (dn != null)
				{
					PNode pVal;
					if (dn.TryGetValue("Last Backup Date", out pVal) && pVal != null)
					{
						DateNode dateNode = (DateNode)pVal;
						m_Date = dateNode.Value;
					}
					if (dn.TryGetValue("IsCustomized", out pVal) && pVal != null)
					{
						BooleanNode isCus = (BooleanNode)pVal;
						if (isCus != null)
						{
							m_IsCustomized = isCus.Value;
						}
					}
					// Options is kept as a string. "3" gives 3, while "abc", "-1" or anything
					// above 4294967295 fails TryParse and leaves the old m_Options in place, which
					// is uint.MaxValue after Reset.
					if (dn.TryGetValue("Options", out pVal) && pVal != null)
					{
						StringNode strNode = (StringNode)pVal;
						if (strNode != null)
						{
							uint i = 0u;
							if (uint.TryParse(strNode.Value, out i))
							{
								m_Options = i;
							}
						}
					}
					result = true;
				}
			}
			if (fs != null)
			{
				fs.Dispose();
				fs = null;
			}
			return result;
		}

		/// <summary>
		/// default(DateTime) here means no date was read from either plist.
		/// </summary>
		private System.DateTime m_Date;

		private long m_Size;

		private bool m_IsEncrypted;

		private bool m_IsCustomized;

		private string m_Path = "";

		private string m_Version = "";

		private string m_Name = "";

		private string m_Display = "";

		private string m_Phone = "";

		private string m_ProductType = "";

		private string m_ProductVersion = "";

		private string m_SerialNumber = "";

		private string m_uuid = "";

		private uint m_Options = uint.MaxValue;
	}
}
