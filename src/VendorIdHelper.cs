using UnityEngine;

/// <summary>
/// Keeps one device identifier per app, read once from SystemInfo and saved in the keychain or
/// local storage.
/// </summary>
public class VendorIdHelper {

    static string _deviceUniqueIdentifier = string.Empty;

    /// <summary>
    /// Gets the device unique identifier from keychain or created new.
    /// </summary>
    /// <returns>The vendor identifier from keychain.</returns>
    public static string GetVendorIdFromKeychain () {
		// Logs the full stack trace so repeated callers can be traced.
		Logger.Log ("GetVendorIdFromKeychain " + System.Environment.StackTrace, string.Empty, string.Empty);

        string uuid = Keychain.ReadFromKeychain();

        // An empty keychain value means nothing was stored yet; the new id is written back so
        // later reads return the same one.
        if (string.IsNullOrEmpty(uuid)) {
            uuid = GetVendorId();
            Keychain.SetToKeychain(uuid);
        }

        return uuid;
    }

    /// <summary>
    /// Gets the vendor identifier from database or create new.
    /// </summary>
    /// <returns>The vendor identifier from database.</returns>
    public static string GetVendorIdFromDb() {

		string id = StorageManager.GetVendorId();
		// An empty stored id is replaced and saved, so later calls return the same value.
		if (string.IsNullOrEmpty(id)) {
			id = deviceUniqueIdentifier();
			StorageManager.SetVendorId(id);
        }

        return id;
    }

    /// <summary>
    /// Gets the vendor identifier.
    /// </summary>
    /// <returns>The vendor identifier.</returns>
    public static string GetVendorId() {
        return deviceUniqueIdentifier();
    }

    public static string deviceUniqueIdentifier() {
        // Caches the first value read; an empty result is fetched again on the next call.
        if (string.IsNullOrEmpty(_deviceUniqueIdentifier)) {
            _deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        }
        return _deviceUniqueIdentifier;
    }
}
