// Stand-in for the device side of the native plug-ins (UnitySendMessage): the native bridges of stubs/Platform answer
// the game by sending a message to a GameObject found by name, as the device's plug-ins do. Used by the bridges only.
using UnityEngine;

internal static class NativeMessage
{
    /// <summary>
    /// UnitySendMessage(objectName, method, arg): GameObject.Find(objectName).SendMessage(method, arg). A message to an
    /// object that does not exist (any more) is dropped, as on the device. Gives false when nothing received it.
    /// </summary>
    public static bool Send(string objectName, string method, object arg)
    {
        if (string.IsNullOrEmpty(objectName) || string.IsNullOrEmpty(method))
        {
            return false;
        }
        GameObject target = GameObject.Find(objectName);
        if (target == null)
        {
            Debug.Log("[native] no object \"" + objectName + "\" for " + method);
            return false;
        }
        target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        return true;
    }
}
