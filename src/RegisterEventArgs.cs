/*
 * Carries the chosen card id and nickname when the registration form submits.
 */
using System;
public class RegisterEventArgs : EventArgs
{
    public long CardId;
    public string Nickname;

    public RegisterEventArgs(long cardId, string nickname)
    {
        CardId = cardId;
        Nickname = nickname;
    }
}
