/*
 * Holds a monster icon id and a rarity for data binding; each setter notifies bound views, and
 * UpdateIcon sets both in one call, icon first.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;

public class IconMonsterInFamily : ModuleContext {

    public IconMonsterInFamily()
    {

    }

    private string _iconMonster;
    public string IconMonster
    {
        get { return _iconMonster; }
        set
        {
            _iconMonster = value;
            NotifyProperty("IconMonster", _iconMonster);
        }
    }

    private int _rarity;
    public int Rarity
    {
        get { return _rarity; }
        set
        {
            _rarity = value;
            NotifyProperty("Rarity", _rarity);
        }
    }


    public void UpdateIcon(string icon, int rarity)
    {
        this.IconMonster = icon;
        this.Rarity = rarity;
    }
}
