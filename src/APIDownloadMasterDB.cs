using System.Collections.Generic;

/// <summary>
/// Downloads the master database as raw bytes. The constructor selects the file-download request
/// type, so results come through PreProcessData, which returns the bytes untouched; the
/// dictionary-based PreProcess just returns null.
/// </summary>
public class APIDownloadMasterDB : APIBase<byte[]> {

	public APIDownloadMasterDB(){
		apiType = API_TYPE.API_TYPE_DOWNLOAD_FILE;
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		// Appends GuidService.GetGUID as the v query parameter to the download URL.
		return SettingHelper.DownloadMasterDB () + "?v=" + GuidService.GetGUID();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override byte[] PreProcess(Dictionary<string, object> data) {
		return null;
	}

	public override byte[] PreProcessData(byte[] data){
		return data;
	}

}
