/*
 * Dumps app data to text files under the persistent data folder, with one coroutine per kind of
 * data. The master and user exports walk every non-default value of their model enum and fetch
 * each model's rows as id-to-text pairs. They write the rows sorted by id between START and END
 * marker lines, yielding one frame per model. The resource export lists each master resource with
 * an MD5 of its file on disk, then names the files in the resource folder that no master resource
 * refers to. Each coroutine calls its complete callback only after its last write.
 */
#define LOGGER

using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using AppData;

/**
SAMPLE CALL
	IEnumerator ExportMasterData(Action complete)
	IEnumerator ExportUserData(Action complete)
	IEnumerator ExportResource(Action complete)
	*/
public class ExportDbService {
	// Destination Folders to export folders
	private const string EXPORT_DB_MASTER_NAME = "db_master_export";
	private const string EXPORT_DB_USER_NAME = "db_user_export";
	private const string EXPORT_RS_NAME = "resource_export";

	public static IEnumerator ExportMasterData(Action complete) {

		CRUDFactory.Init(true);
		var dir = Path.Combine(Application.persistentDataPath, EXPORT_DB_MASTER_NAME);
		Directory.CreateDirectory(dir);
		var masterVersion = StorageManager.GetMasterVersion();
		var resourceVersion = StorageManager.GetResourceVersion();

		foreach (MasterModelEnum model in Enum.GetValues(typeof(MasterModelEnum))) {
			// The enum's zero value is skipped, so it is never exported as a model.
			if (model == default(MasterModelEnum)) { continue; }

			var crud = CRUDFactory.GetCRUDByModel(model);

			Dictionary<string, string> rawData = crud.ExportAll();

			// sort BY ID !
			var listId = new List<string>(rawData.Keys);
			// Ids are sorted as strings, so "10" comes before "9"; this keeps the line order
			// stable from one export to the next.
			listId.Sort();
			var suffix = masterVersion;
			// MasterResource files carry the resource version instead of the master version,
			// giving a name such as MasterResource_ followed by the resource version.
			if (model == MasterModelEnum.MasterResource) {
				suffix = resourceVersion;
			}

			var path = Path.Combine(dir, string.Format("{0}_{1}", model.ToString(), suffix));
			// An old file of the same name is deleted first, because every write below appends to
			// the file.
			if (File.Exists(path)) {
				File.Delete(path);
			}
			File.AppendAllText(path, string.Format("START EXPORT {0}\n", model.ToString().ToUpper()));
			foreach (var id in listId) {
				File.AppendAllText(path, string.Format("\n{0}\n{1}\n", id, rawData[id]));
			}
			File.AppendAllText(path, string.Format("\nEND EXPORT {0}\n", model.ToString().ToUpper()));

			// Yielding once per model spreads the export over several frames.
			yield return null;
		}
		complete();
	}

	public static IEnumerator ExportUserData(Action complete) {

		CRUDFactory.Init(true);
		var dir = Path.Combine(Application.persistentDataPath, EXPORT_DB_USER_NAME);
		Directory.CreateDirectory(dir);

		foreach (UserModelEnum model in Enum.GetValues(typeof(UserModelEnum))) {
			if (model == default(UserModelEnum)) { continue; }

			var crud = CRUDFactory.GetCRUDByModel(model);

			Dictionary<string, string> rawData = crud.ExportAll();

			// sort BY ID !
			var listId = new List<string>(rawData.Keys);
			listId.Sort();

			// User files are named by the model alone, with no version suffix, so each export
			// replaces the file from the previous one.
			var path = Path.Combine(dir, string.Format("{0}", model.ToString()));
			if (File.Exists(path)) {
				File.Delete(path);
			}
			File.AppendAllText(path, string.Format("START EXPORT {0}\n", model.ToString().ToUpper()));
			foreach (var id in listId) {
				File.AppendAllText(path, string.Format("\n{0}\n{1}\n", id, rawData[id]));
			}
			File.AppendAllText(path, string.Format("\nEND EXPORT {0}\n", model.ToString().ToUpper()));

			yield return null;
		}
		
		complete();
	}

	public static IEnumerator ExportResource(Action complete) {

		CRUDFactory.Init(true);
		var dir = Path.Combine(Application.persistentDataPath, EXPORT_RS_NAME);
		Directory.CreateDirectory(dir);
		var resourceVersion = StorageManager.GetResourceVersion();

		var path = Path.Combine(dir, string.Format("resource_files_{0}", resourceVersion));
		if (File.Exists(path)) {
			File.Delete(path);
		}

		var allResource = CRUDFactory.GetCRUDByModel<MasterResource>().GetListAll();
		string[] files = Directory.GetFiles(PathHelper.FilePath);
		var fileNames = new List<string>();
		foreach (var filePath in files) {
			fileNames.Add(Path.GetFileName(filePath));
		}

		File.AppendAllText(path, string.Format("START EXPORT RESOURCE FILES\n"));
		foreach (var masterResource in allResource) {
			// When the read returns null, the resource gets the checksum N/A instead of a hash.
			var rawData = StorageManager.ReadRawDataFromDisk(masterResource.FileName);
			var hash = "N/A";
			if (rawData != null) {
				hash = StorageManager.MD5(rawData);
				rawData = null;
			}
			var content = string.Format("\nID:{0}\nFilename:{1}\nChecksum:{2}\n", masterResource.Id, masterResource.FileName, hash);
			File.AppendAllText(path, content);

			// remove from known name list
			fileNames.Remove(masterResource.FileName);

			yield return null;
		}

		// un-managed files
		if (fileNames.Count > 0) {
			// Whatever is left in fileNames sits in PathHelper.FilePath but matches no master
			// resource's FileName.
			File.AppendAllText(path, string.Format("\nUNKNOWN RESOURCE FILES:\n"));
			foreach (var fileName in fileNames) {
				File.AppendAllText(path, string.Format("{0}\n", fileName));
			}
		}

		// END
		File.AppendAllText(path, string.Format("\nEND EXPORT RESOURCE FILES\n"));
		
		complete();
	}
}
