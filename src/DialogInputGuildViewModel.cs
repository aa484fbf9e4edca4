/*
 * Text input dialog for guild and profile text. PassParams chooses a layout from the number of
 * arguments, setting the character limit, the hint texts, label alignment and field size.
 * ValidateInput cleans the entered text, and OK returns it as result 0 while Cancel returns result
 * 1.
 */
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;
using static CommonObj;
using System;
using UnityEngine.UI;

public class DialogInputGuildViewModel : DialogContext
{
    private string _condition;
    public string Condition
    {
        get { return _condition; }
        set
        {
            _condition = value;
            NotifyProperty("Condition", _condition);
        }
    }

    private string _messageDefault;
    public string MessageDefault
    {
        get { return _messageDefault; }
        set
        {
            _messageDefault = value;
            NotifyProperty("MessageDefault", value);
        }
    }

    public List<Text> listText;

    public RectTransform inputText;
    public RectTransform textCondition;
    public InputField InputField;

    /// <summary>
    /// Trims whitespace and strips emoji, writing the result back into the field; any exception is
    /// logged and the field keeps its text.
    /// </summary>
    public void ValidateInput()
    {
        try
        {
            string input = InputField.text.Trim();
            input = NativeHelper.FilterEmoji(input);
            InputField.text = input;
        }
        catch (Exception ex)
        {
            Logger.Log(ex.ToString(), string.Empty, string.Empty);
        }        
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Clears leftover text from a previous opening before the layout is chosen.
        InputField.text = string.Empty;
        // One argument is a bool: true selects the 12-character guild name layout with centred
        // labels, a 415 by 66 field and the condition label at y 90; false selects the
        // 30-character layout.
        if (args != null && args.Length == 1)
        {
            bool isGuildName = (bool)args[0];
            if (isGuildName)
            {
                InputField.characterLimit = 12;
                Condition = GameDefine.CHARACTER_12;
                MessageDefault = GameDefine.CHARACTER_12_DEFAULT;
                textCondition.anchoredPosition = new Vector2(0, 90);
                for (int i = 0; i < listText.Count; i++)
                {
                    listText[i].alignment = TextAnchor.MiddleCenter;
                }
                inputText.sizeDelta = new Vector2(415, 66);
            }
            else
            {
                InputField.characterLimit = 30;
                Condition = GameDefine.CHARACTER_30;
                MessageDefault = GameDefine.CHARACTER_30_DEFAULT;
                textCondition.anchoredPosition = new Vector2(0, 100);
                for (int i = 0; i < listText.Count; i++)
                {
                    listText[i].alignment = TextAnchor.UpperLeft;
                }
                inputText.sizeDelta = new Vector2(415, 100);
            }
        }
        // With two or three arguments only the count is read: two selects the new-text variant,
        // three the user-about variant, both using the 30-character, top-left, 415 by 100 layout.
        if (args != null && args.Length == 2)
        {
            InputField.characterLimit = 30;
            Condition = GameDefine.CHARACTER_NEW;
            MessageDefault = GameDefine.CHARACTER_30_NEW;
            textCondition.anchoredPosition = new Vector2(0, 100);
            for (int i = 0; i < listText.Count; i++)
            {
                listText[i].alignment = TextAnchor.UpperLeft;
            }
            inputText.sizeDelta = new Vector2(415, 100);
        }
        // Zero or four or more arguments match no branch and leave the limit and layout from the
        // last opening.
        if (args != null && args.Length == 3)
        {
            InputField.characterLimit = 30;
            Condition = GameDefine.CHARACTER_USER_ABOUT;
            MessageDefault = GameDefine.CHARACTER_30_USER_ABOUT;
            textCondition.anchoredPosition = new Vector2(0, 100);
            for (int i = 0; i < listText.Count; i++)
            {
                listText[i].alignment = TextAnchor.UpperLeft;
            }
            inputText.sizeDelta = new Vector2(415, 100);
        }
    }

    public void OnClickOK()
    {
        DialogCallBack(0, InputField.text);
    }

    public void OnClickCancel()
    {
        DialogCallBack(1);
    }
}
