using System.IO;
using UnityEngine;

namespace GarveTec
{
	public class FileHelper
	{
		/// <summary>
		/// The log forder.
		/// </summary>
		const string GNTLOG_FOLDER = "LANBETOAnalytics";

		/// <summary>
		/// Log event file name
		/// </summary>
		const string GNTLOG_EVENTS_FOLDER = "evs";

		/// <summary>
		/// Where to store LANBETOLog Settings.
		/// </summary>
		const string GNTLOG_CONFIG = "lc";

		/// <summary>
		/// Files to store userinfo.
		/// </summary>
		const string GNTLOG_USER_INFO = "ui";

		public static string LogFolderPath ()
		{
			var pathFolder = Application.persistentDataPath;
			var root = Path.Combine (pathFolder, GNTLOG_FOLDER);
			var pathEvent = Path.Combine (root, GNTLOG_EVENTS_FOLDER);

			// Creates the events folder on first use; if a plain file already sits at that path it
			// is deleted first, since a directory cannot be created over it.
			if (!Directory.Exists (pathEvent)) {
				if (File.Exists (pathEvent))
					File.Delete (pathEvent);

				// CreateDirectory also creates the missing root folder, so callers can write to
				// the returned path straight away.
				Directory.CreateDirectory (pathEvent);
			}

			return pathEvent;
		}

		/// <summary>
		/// Unlike LogFolderPath, this only builds the path; the root folder may not exist yet when
		/// a caller writes here.
		/// </summary>
		public static string LogConfigPath ()
		{
			var pathFolder = Application.persistentDataPath;
			var root = Path.Combine (pathFolder, GNTLOG_FOLDER);

			return Path.Combine (root, GNTLOG_CONFIG);
		}

		public static string LogUserInfoPath ()
		{
			var pathFolder = Application.persistentDataPath;
			var root = Path.Combine (pathFolder, GNTLOG_FOLDER);

			return Path.Combine (root, GNTLOG_USER_INFO);
		}
	}
}
