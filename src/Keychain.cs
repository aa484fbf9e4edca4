/*
 * Stores a single string in a plain file named fake_keychain under the persistent data path. Each
 * write replaces the whole content, and a read returns empty when the file is absent.
 */
using System.IO;

public class Keychain
{
    static string _readFromKeychain()
    {
        string filename = "fake_keychain";
        string filePath = Path.Combine(PathHelper.PersistentDataPath, filename);

        if (File.Exists(filePath))
        {
            return File.ReadAllText(filePath);
        }
        return string.Empty;
    }

    static void _setToKeychain(string input)
    {
        string filename = "fake_keychain";
        string filePath = Path.Combine(PathHelper.PersistentDataPath, filename);
        // The folder is created first because `File.WriteAllText` fails when the directory does
        // not exist.
        if (!Directory.Exists(PathHelper.PersistentDataPath))
        {
            Directory.CreateDirectory(PathHelper.PersistentDataPath);
        }
        File.WriteAllText(filePath, input);
    }

    public static string ReadFromKeychain()
    {
        return _readFromKeychain();
    }

    public static void SetToKeychain(string input)
    {
        _setToKeychain(input);
    }
}
