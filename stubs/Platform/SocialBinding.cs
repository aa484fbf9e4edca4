// Stand-in for the device's sharing service (the game's native social plug-in, SocialBinding: Facebook, Twitter,
// LINE, e-mail share sheets): a plain stand-in that records what was shared and answers success. Nothing is posted.
// Answers go by UnitySendMessage: GameObject.Find(name).SendMessage(method, arg) of the engine stand-in.
using System.Collections.Generic;

public static class SocialBinding
{
    public class Share
    {
        public string Network;
        public string Message;
        public string Subject;
        public string ImagePath;
    }

    /// <summary>What was shared, in order.</summary>
    public static readonly List<Share> Shared = new List<Share>();

    /// <summary>Tests set this to make the share sheet fail (the player cancels).</summary>
    public static bool FailForTests;

    private static void Record(string network, string message, string subject, string imagePath, string gameObjectName,
        string successMethod, string failMethod)
    {
        if (FailForTests)
        {
            NativeMessage.Send(gameObjectName, failMethod, network);
            return;
        }
        lock (Shared)
        {
            Shared.Add(new Share { Network = network, Message = message, Subject = subject, ImagePath = imagePath });
        }
        UnityEngine.Debug.Log("[SocialBinding] shared on " + network + ": " + message.Replace("\n", " / "));
        NativeMessage.Send(gameObjectName, successMethod, network);
    }

    public static void ShareFacebook(string message, string imagePath, string gameObjectName, string successMethod, string failMethod)
    {
        Record("facebook", message, null, imagePath, gameObjectName, successMethod, failMethod);
    }

    public static void ShareTwitter(string message, string imagePath, string gameObjectName, string successMethod, string failMethod)
    {
        Record("twitter", message, null, imagePath, gameObjectName, successMethod, failMethod);
    }

    public static void ShareLine(string message, string imagePath, string gameObjectName, string successMethod, string failMethod)
    {
        Record("line", message, null, imagePath, gameObjectName, successMethod, failMethod);
    }

    public static void ShareOnEmail(string message, string subject, string imagePath, string gameObjectName, string successMethod,
        string failMethod)
    {
        Record("email", message, subject, imagePath, gameObjectName, successMethod, failMethod);
    }
}
