/*
 * Switches a monster box screen between its main menu and one opened box by sliding the two
 * containers along local x. OnClickItemBox activates the chosen box, slides the child container to
 * 0 and moves the menu out to PosX. BackToMainMenu does the reverse, and OnEnable always returns
 * to the menu. After the 0.2 s tween, SlideObject deactivates whichever side moved out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterBoxController : MonoBehaviour {

    public GameObject MainMenu;
    public GameObject ChildObject;
    public GameObject BtnBack;
    public GameObject HeaderText;

    public List<GameObject> MonsterBoxItem = new List<GameObject>();
    private GameObject CurrentBox;

    private List<GameObject> childListGameObject = new List<GameObject>();

    /// <summary>
    /// Local x the hidden container is moved to.
    /// </summary>
    private float PosX = 2000;

    private void OnEnable()
    {
        BackToMainMenu();
        HeaderText.GetComponent<Text>().text = GameDefine.MONSTER_BOX_MENU_NAME;
    }

    // Use this for initialization
    void Start () {
        int count = ChildObject.transform.childCount;

        for (int i = 0; i < count; i++)
        {
            childListGameObject.Add(ChildObject.transform.GetChild(i).gameObject);
        }

    }

    void Update () {
	
	}

    public void OnClickItemBox(GameObject activeObject)
    {
        activeObject.SetActive(true);
        BtnBack.SetActive(true);
        CurrentBox = activeObject;
        StartCoroutine(SlideObject(false));
    }

    public void BackToMainMenu()
    {
        MainMenu.SetActive(true);
        BtnBack.SetActive(false);
        StartCoroutine(SlideObject(true));
        HeaderText.GetComponent<Text>().text = GameDefine.MONSTER_BOX_MENU_NAME;
    }

    public IEnumerator SlideObject(bool isIn)
    {
        if (isIn)
        {
            LeanTween.moveLocalX(MainMenu, 0, 0.2f);
            LeanTween.moveLocalX(ChildObject, PosX, 0.2f);
        }
        else
        {
            LeanTween.moveLocalX(ChildObject, 0, 0.2f);
            LeanTween.moveLocalX(MainMenu, PosX, 0.2f);
        }
        yield return new WaitForSeconds(0.2f);
        if (isIn)
        {
            // CurrentBox is null until a box has been opened, e.g. on the OnEnable call before any
            // click.
            if (CurrentBox != null)
            {
                CurrentBox.SetActive(false);
            }
        }
            else
        {
            MainMenu.SetActive(false);
        }
    }

}
