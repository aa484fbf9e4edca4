/*
 * Displays one area's ranking row. UpdateData turns a rank and a score into bound text, shows an
 * optional four-monster team and may change an attribute icon. Each setter stores its value and
 * then calls NotifyProperty with the property's name, so those name strings must match the names
 * the bindings use. UpdateAttribute picks a sprite from listAttribute by attribute, and
 * UpdateImage copies that sprite to every Image in Attribute.
 */
using EnhancedUI.EnhancedScroller;
using Foundation.Databinding.View;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class BattleHistoryView : ModuleContext
{
	private AppData.UserMonster _userMonster1;
    private AppData.UserMonster _userMonster2;
    private AppData.UserMonster _userMonster3;
    private AppData.UserMonster _userMonster4;

    /// <summary>
    /// Images that all receive the same attribute sprite. UpdateImage dereferences each element, so
    /// a null entry throws when it runs.
    /// </summary>
    public List<Image> Attribute;

    /// <summary>
    /// UpdateAttribute acts only when this list holds exactly five sprites, in the order fire,
    /// water, tree, light, dark.
    /// </summary>
    public List<Sprite> listAttribute;

    private string _personalRanking;
    private string _personHightScore;
    private bool _isHaveTeam;
    
    /// <summary>
    /// Suffixes appended after the formatted rank and score.
    /// </summary>
    public string unitRanking = "<size=20>位";
    public string unitScore = "<size=20>Pt";

    public AppData.UserMonster UserMonster1
    {
        get
        {
            return _userMonster1;
        }
        set
        {
            _userMonster1 = value;
            NotifyProperty("UserMonster1", _userMonster1);
        }
    }

    public AppData.UserMonster UserMonster2
    {
        get
        {
            return _userMonster2;
        }
        set
        {
            _userMonster2 = value;
            NotifyProperty("UserMonster2", _userMonster2);
        }
    }

    public AppData.UserMonster UserMonster3
    {
        get
        {
            return _userMonster3;
        }
        set
        {
            _userMonster3 = value;
            NotifyProperty("UserMonster3", _userMonster3);
        }
    }

    public AppData.UserMonster UserMonster4
    {
        get
        {
            return _userMonster4;
        }
        set
        {
            _userMonster4 = value;
            NotifyProperty("UserMonster4", _userMonster4);
        }
    }

    public string PersonalRanking
    {
        get { return _personalRanking; }
        set
        {
            _personalRanking = value;
            NotifyProperty("PersonalRanking", _personalRanking);
        }
    }

    public string PersonHightScore
    {
        get { return _personHightScore; }
        set
        {
            _personHightScore = value;
            NotifyProperty("PersonHightScore", _personHightScore);
        }
    }

    public bool IsHaveTeam
    {
        get { return _isHaveTeam; }
        set
        {
            _isHaveTeam = value;
            NotifyProperty("IsHaveTeam", _isHaveTeam);
        }
    }

    /// <summary>
    /// A rank of zero or below becomes GameDefine.NONE_FIELD: 3 gives "3" plus unitRanking, and 0
    /// gives NONE_FIELD plus unitRanking. The score is always printed as a number. The team is
    /// shown only when exactly four monsters are passed. In any other case only IsHaveTeam turns
    /// false, and UserMonster1 to 4 keep whatever they held before.
    /// </summary>
    public void UpdateData(int ranking, long score, List<AppData.UserMonster> teamMonsters = null,
        AttributeTypeEnum AttributeTypeEnum = AttributeTypeEnum.NONE)
    {
        // NONE, the default, matches no case, so the current icon sprites stay as they are.
        UpdateAttribute(AttributeTypeEnum);
        PersonalRanking = (ranking > 0 ? ranking.ToString() : GameDefine.NONE_FIELD) + unitRanking;
        PersonHightScore = score + unitScore;

        if (teamMonsters != null && teamMonsters.Count == 4)
        {
            IsHaveTeam = true;
            UserMonster1 = teamMonsters[0];
            UserMonster2 = teamMonsters[1];
            UserMonster3 = teamMonsters[2];
            UserMonster4 = teamMonsters[3];
        }
        else
        {
            IsHaveTeam = false;
        }
    }

    /// <summary>
    /// Maps FIRE, WATER, TREE, LIGHT and DARK to listAttribute[0] to [4]. For example, WATER puts
    /// listAttribute[1] on every image in Attribute.
    /// </summary>
    public void UpdateAttribute(AttributeTypeEnum AttributeTypeEnum)
    {
        if (listAttribute != null && listAttribute.Count == 5)
        {
            switch (AttributeTypeEnum)
            {
                case AttributeTypeEnum.FIRE:
                    UpdateImage(listAttribute[0]);
                    break;
                case AttributeTypeEnum.WATER:
                    UpdateImage(listAttribute[1]);
                    break;
                case AttributeTypeEnum.TREE:
                    UpdateImage(listAttribute[2]);
                    break;
                case AttributeTypeEnum.LIGHT:
                    UpdateImage(listAttribute[3]);
                    break;
                case AttributeTypeEnum.DARK:
                    UpdateImage(listAttribute[4]);
                    break;
            }
        }
    }

    /// <summary>
    /// Assigns the same sprite to every image. A null or empty Attribute list makes this a no-op.
    /// </summary>
    public void UpdateImage(Sprite Sprite) 
    {
        if (Attribute != null && Attribute.Count > 0)
        {
            for (int i = 0; i < Attribute.Count; i++)
            {
                Attribute[i].sprite = Sprite; 
            }
        }
    }
}
