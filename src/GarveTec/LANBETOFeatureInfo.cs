/*
 * Collects app, device and common metadata as key-value dictionaries behind the ILog interface.
 * LANBETOAppInfo, LANBETODeviceCommonInfo and LANBETODeviceInfo each build their dictionary once,
 * on first use and under a lock, then return that same cached instance on every later call.
 * LANBETOCommonInfo wraps a LANBETODeviceCommonInfo and nests its dictionary under one key.
 * LANBETODeviceInfo also writes the fast-changing values captured by GetCurrentState into its
 * cached dictionary on each Export. All four classes throw from Import and ExportMinimize, so they
 * can only export.
 */
using System;
using System.Collections.Generic;

namespace GarveTec
{
	public class LANBETOAppInfo : ILog
	{
		public IDictionary<string, object> Export ()
		{
			// Double-checked locking: the outer test skips the lock once the dictionary exists,
			// and the inner test stops two threads that both saw null from building it twice.
			if (_dict == null) {
				lock (_alock) {
					if (_dict == null) {
						longVersion = LANBETOLogBinding.LongVersion ();
						_dict = new Dictionary<string, object> ();
						_dict.AddNotNull ("build_version", longVersion);
						_dict.AddNotNull ("a_version", LANBETOLogBinding.ShortVersion ());
						_dict.AddNotNull ("a_name", LANBETOLogBinding.ApplicationName ());
						_dict.AddNotNull ("bundle_id", LANBETOLogBinding.BundleId ());
						_dict.AddNotNull ("platform", LANBETOLogBinding.Platform ());
					}
				}
			}

			return _dict;
		}

		/// <summary>
		/// longVersion is only set inside Export, so this returns null until Export has run at
		/// least once.
		/// </summary>
		public string GetLongVersion ()
		{
			return longVersion;
		}

		public IDictionary<string, object> ExportMinimize ()
		{
			throw new Exception ("DONT USE THIS METHOD ON THIS CLASS");
		}

		public void Import (IDictionary<string, object> data)
		{
			throw new Exception ("DONT USE THIS METHOD ON THIS CLASS");
		}

		#region Variables

		IDictionary<string, object> _dict;
		string longVersion;
		object _alock = new object ();
		#endregion
	}

	public class LANBETOCommonInfo : ILog
	{
		
		/// <summary>
		/// Each instance gets its own device object, whose constructor queries the platform
		/// bindings straight away.
		/// </summary>
		public LANBETOCommonInfo ()
		{
			_deviceCommonInfo = new LANBETODeviceCommonInfo ();

		}

		public IDictionary<string, object> Export ()
		{
			// The lock is static, so exports from every instance of this class run one at a time.
			lock (_alock) {
				var data = new Dictionary<string, object> ();
				if (_deviceCommonInfo == null) {
					_deviceCommonInfo = new LANBETODeviceCommonInfo ();
				}
				// The exported map holds a single entry: the whole device dictionary under
				// "device_info". The outer map is new on each call, but the nested dictionary is
				// the shared cached one.
				data.AddOrReplaceNotNull (LANBETODeviceCommonInfo.KEY, _deviceCommonInfo.Export ());
				return data;
			}
		}

		public IDictionary<string, object> ExportMinimize ()
		{
			throw new System.NotSupportedException ();
		}

		public void Import (IDictionary<string, object> data)
		{
			throw new System.NotSupportedException ();
		}

		public void SetInstallId (string installId)
		{
			if (_deviceCommonInfo == null) {
				_deviceCommonInfo = new LANBETODeviceCommonInfo ();
			}
			_deviceCommonInfo.SetInstallId (installId);
		}

		#region Variables

		static object _alock = new object ();
		LANBETODeviceCommonInfo _deviceCommonInfo;
		public const string KEY = "common_info";
		#endregion
	}

	public class LANBETODeviceCommonInfo : ILog
	{
		public const string KEY = "device_info";

		/// <summary>
		/// Building the cache in the constructor means SetInstallId can rely on _dict already
		/// existing.
		/// </summary>
		public LANBETODeviceCommonInfo ()
		{
			GeneralInfo ();
		}

		public IDictionary<string, object> Export ()
		{
			return GeneralInfo ();
		}

		public IDictionary<string, object> ExportMinimize ()
		{
			throw new System.NotSupportedException ();
		}

		public void Import (IDictionary<string, object> data)
		{
			throw new System.NotSupportedException ();
		}

		IDictionary<string, object> GeneralInfo ()
		{
			if (_dict == null) {
				lock (_alock) {
					if (_dict == null) {
						_dict = new Dictionary<string, object> ();

						idfv = LANBETOLogBinding.IdentifierForVendor ();
						_dict.AddNotNull ("device_model", LANBETOLogBinding.DeviceModel ());
						_dict.AddNotNull ("resolution", LANBETOLogBinding.DeviceResolution ());
						_dict.AddNotNull ("cpu_arch", LANBETOLogBinding.CpuArch ());
						_dict.AddNotNull ("idfv", idfv);
						_dict.AddNotNull ("idfvo", LANBETOLogBinding.IdentifierForVendorOld ());
						_dict.AddNotNull ("memory_total", LANBETOLogBinding.TotalMemory ());
						_dict.AddNotNull ("storage_total", LANBETOLogBinding.TotalStorage ());
						_dict.AddNotNull ("carrier", LANBETOLogBinding.Carrier ());
						_dict.AddNotNull ("os_name", LANBETOLogBinding.OsName ());
						_dict.AddNotNull ("os_version", LANBETOLogBinding.OsVersion ());
						_dict.AddNotNull ("user_agent", LANBETOLogBinding.UserAgent ());
						_dict.AddNotNull ("locale", LANBETOLogBinding.Locale ());
						_dict.AddNotNull ("dpi", LANBETOLogBinding.Dpi ());
						_dict.AddNotNull ("opengles_version", LANBETOLogBinding.OpenGLESversion ());
						_dict.AddNotNull ("idfa", LANBETOLogBinding.IdentifierForAds ());
						_dict.AddNotNull ("device_id", VendorIdHelper.GetVendorIdFromKeychain ());
						_dict.AddNotNull ("imei", UserDataManager.Instance.GetImei ());
						_dict.AddNotNull ("serial_number", UserDataManager.Instance.GetSerialNo ());
					}
				}
			}

			return _dict;
		}

		public void SetInstallId (string installId)
		{
			// This writes into the cached dictionary, so the id replaces any earlier one and
			// appears in every later Export, including the one nested by LANBETOCommonInfo.
			_dict.AddOrReplaceNotNull ("install_id", installId);
		}

		#region Variables

		static object _alock = new object ();
		IDictionary<string, object> _dict;
		string idfv;
		#endregion
	}

	public class LANBETODeviceInfo : ILog
	{
		public LANBETODeviceInfo ()
		{

		}

		/// <summary>
		/// Same keys and lazy, once-only build as LANBETODeviceCommonInfo, but here nothing in the
		/// constructor triggers it.
		/// </summary>
		public IDictionary<string, object> GeneralInfo ()
		{
			if (_dict == null) {
				lock (_alock) {
					if (_dict == null) {
						_dict = new Dictionary<string, object> ();

						idfv = LANBETOLogBinding.IdentifierForVendor ();
						_dict.AddNotNull ("device_model", LANBETOLogBinding.DeviceModel ());
						_dict.AddNotNull ("resolution", LANBETOLogBinding.DeviceResolution ());
						_dict.AddNotNull ("cpu_arch", LANBETOLogBinding.CpuArch ());
						_dict.AddNotNull ("idfv", idfv);
						_dict.AddNotNull ("idfvo", LANBETOLogBinding.IdentifierForVendorOld ());
						_dict.AddNotNull ("memory_total", LANBETOLogBinding.TotalMemory ());
						_dict.AddNotNull ("storage_total", LANBETOLogBinding.TotalStorage ());
						_dict.AddNotNull ("carrier", LANBETOLogBinding.Carrier ());
						_dict.AddNotNull ("os_name", LANBETOLogBinding.OsName ());
						_dict.AddNotNull ("os_version", LANBETOLogBinding.OsVersion ());
						_dict.AddNotNull ("user_agent", LANBETOLogBinding.UserAgent ());
						_dict.AddNotNull ("locale", LANBETOLogBinding.Locale ());
						_dict.AddNotNull ("dpi", LANBETOLogBinding.Dpi ());
						_dict.AddNotNull ("opengles_version", LANBETOLogBinding.OpenGLESversion ());
						_dict.AddNotNull ("idfa", LANBETOLogBinding.IdentifierForAds ());
						_dict.AddNotNull ("device_id", VendorIdHelper.GetVendorIdFromKeychain ());
						_dict.AddNotNull ("imei", UserDataManager.Instance.GetImei ());
						_dict.AddNotNull ("serial_number", UserDataManager.Instance.GetSerialNo ());
					}
				}
			}

			return _dict;
		}

		/// <summary>
		/// Returns the cached dictionary itself, changed in place, so callers holding an earlier
		/// result also see these updates.
		/// </summary>
		public IDictionary<string, object> Export ()
		{
			var data = GeneralInfo ();
			lock (_alock) {
				// The values come from the last GetCurrentState call; if it was never called, the
				// field defaults (0 and null) are written. The "idfa" entry set while building the
				// cache is replaced here.
				data.AddOrReplaceNotNull ("memory_free", freeMemory);
				data.AddOrReplaceNotNull ("storage_free", freeStorage);
				data.AddOrReplaceNotNull ("battery_level", batteryLevel);
				data.AddOrReplaceNotNull ("idfa", idfa);
			}

			return data;
		}

		/// <summary>
		/// idfv is only assigned when the dictionary is first built, so this is null before the
		/// first GeneralInfo or Export call.
		/// </summary>
		public string GetIdfv ()
		{
			return idfv;
		}

		/// <summary>
		/// Call this before Export to get fresh readings. Sharing Export's lock means an export
		/// never sees one snapshot half replaced by the next.
		/// </summary>
		public void GetCurrentState ()
		{      
			lock (_alock) {
				batteryLevel = LANBETOLogBinding.BatteryLevel ();
				freeMemory = LANBETOLogBinding.FreeMemory ();
				freeStorage = LANBETOLogBinding.FreeStorage ();
				idfa = LANBETOLogBinding.IdentifierForAds ();
			}
		}

		public void Import (IDictionary<string, object> data)
		{
			throw new Exception ("DONT USE THIS METHOD ON THIS CLASS");
		}

		public IDictionary<string, object> ExportMinimize ()
		{
			throw new Exception ("DONT USE THIS METHOD ON THIS CLASS");
		}

		/// <summary>
		/// _dict is only created by GeneralInfo or Export, so one of them must run before this
		/// call.
		/// </summary>
		public void SetInstallId (string installId)
		{
			_dict.AddOrReplaceNotNull ("install_id", installId);
		}

		#region Variables

		static object _alock = new object ();
		IDictionary<string, object> _dict;
		string idfv;
		string idfa;
		Int32 batteryLevel;
		Int64 freeMemory;
		Int64 freeStorage;
		#endregion
	}
}
