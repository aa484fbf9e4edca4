/*
 * Validates a nickname in a fixed order: empty, longer than 12 characters, the exact reserved
 * name, then the character whitelist. The first failing check sets title (and usually content) and
 * returns false.
 */
using System;
using System.Text.RegularExpressions;

public class NicknameHelper
{
    public static readonly int MAX_NICK_NAME_LENGTH = 12;
	/// <summary>
	/// The pattern is anchored at both ends, so every character must be an ASCII letter or digit,
	/// or fall in the listed CJK symbol, kana, full/half-width, kanji, star, arrow or
	/// reference-mark ranges.
	/// </summary>
	private static readonly string NICKNAME_PATERN = "^[a-zA-Z0-9\u3000-〿\u3040-ゟ゠-ヿ\uFF00-\uFFEF一-龯★-☆←-↕※]+$";

    public static bool CheckNickNameSpecialCharater(string nickName)
    {
		return System.Text.RegularExpressions.Regex.IsMatch(nickName, NICKNAME_PATERN);
    }

    public static bool CheckNickNameMaxLenght(string nickName)
    {
        // Returns true when the name is too long, for example 13 characters; `Length` counts
        // UTF-16 code units.
        return nickName.Length > MAX_NICK_NAME_LENGTH;
    }

    public static bool VaidationNickName(string nickName, ref string title, ref string content)
    {
        if (string.IsNullOrEmpty(nickName))
        {
            // Only title is set here, so content keeps whatever value the caller passed in.
            title = GameDefine.NICKNAME_EMPTY;
            return false;
        }

        if (CheckNickNameMaxLenght(nickName))
        {
            title = GameDefine.NICKNAME_MAX_LENGTH_TITLE;
            content = GameDefine.NICKNAME_MAX_LENGTH_MESSAGE;
            return false;
        }

		// The comparison is exact and case-sensitive, so "monsterdrive" passes this check.
		if (nickName.Equals("MonsterDrive"))
		{
			title = GameDefine.NICKNAME_NOT_GOOD_WORD;
			content = string.Empty;
			return false;
		}

        if (!CheckNickNameSpecialCharater(nickName))
        {
            title = GameDefine.NICKNAME_NOT_GOOD_WORD;
            content = string.Empty;
            return false;
        }
        return true;
    }
}
