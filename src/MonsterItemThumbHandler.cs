/*
 * Sets a thumbnail sprite by monster item type. The item comes either directly through OnInit, or
 * at startup from the UserMonster bound on the proxy object, after waiting for the end of a frame.
 */
using AppData;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
public class MonsterItemThumbHandler : MonoBehaviour
{
    public GameObject proxy;

    public MonsterItemSprite[] listSprite;

    public Image thumb;

    UserMonster _userMonster;

    public void OnInit(MasterMonsterItem monsterItem)
    {
        MonsterItemType type = Battle.Utils.GetMonsterItemType(monsterItem);
        thumb.sprite = GetMonsterItemSprite(type);
    }

    private void Start()
    {
        StartCoroutine(InitAsDefault());

    }

    private IEnumerator InitAsDefault()
    {
        yield return new WaitForEndOfFrame();

        if (proxy != null)
        {
            try
            {
                // Data of another type gives null through as, which skips OnInit. The catch only
                // logs exceptions thrown while reading the component.
                _userMonster = proxy.GetComponent<BindingContext>().DataInstance as UserMonster;
            }
            catch
            {
                Debug.LogError("Data Binding on <proxy> has not a type of <UserMonster>");
            }

            if (_userMonster != null)
            {
                OnInit(_userMonster.MasterMonsterItem);
            }
        }
    }

    /// <summary>
    /// The first entry with a matching type wins. No match returns null, which clears the
    /// thumbnail.
    /// </summary>
    private Sprite GetMonsterItemSprite(MonsterItemType type)
    {
        Sprite sp = null;
        foreach (var i in listSprite)
        {
            if (i.type == type)
            {
                sp = i.sprite;
                break;
            }
        }
        return sp;
    }
}
