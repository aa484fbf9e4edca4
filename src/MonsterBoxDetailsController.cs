/*
 * A scene context that shows the shared monster box list and opens a monster's detail scene when
 * one of its items is tapped. PassParams fetches the box view model registered for
 * SCENE_MONSTER_BOX and resets its scroll. BeforeShow shows and initializes it with default
 * filters and subscribes the click handler. The scene reports ready only after the view model sets
 * isInit.
 */
using UnityEngine;
using AppData;
public class MonsterBoxDetailsController : SceneContext
{
    public MonsterBoxViewModel mainController;
    public MonsterBoxDetailsController() {}

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX);
        mainController.CurPosListMonster = Vector2.zero;
        mainController.scrollBar.value = 1;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        mainController.Show();

        mainController.isCustomFilter = false;
        mainController.isSmallBox=false;
        mainController.Init(true);
        mainController.OnClickAction += OnThisItemClick;
    }
    public override bool IsReadyShow
    {
        get
        {
            return mainController != null && mainController.isInit;
        }
    }

    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }

    public override void BeforeHide()
    {
        base.BeforeHide();
        mainController.Hide();
    }
    public void OnThisItemClick(MonsterIconController monster)
    {
        // The list position is saved before leaving. PassParams sets it back to zero when this
        // scene is next entered with parameters.
        mainController.CurPosListMonster = mainController.ListPool.transform.localPosition;
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_DETAIL,monster.UserMonster);
    }
}
