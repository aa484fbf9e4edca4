/*
 * Counts down ten seconds while the dialog is shown and shows whole seconds in Content. At zero it
 * starts the quit check once. The master client clears and unlocks network segments with
 * OnReadyQuit as the handler, then polls HostCheck every 0.5 s. Other clients call OnReadyQuit
 * directly. Polling stops and the game is lost for everyone once connected non-NPC members equal
 * CurQuit + 1.
 */
using System.Linq;
using Battle;
using UnityEngine;

public class DialogCoolDownTimeViewModel : ModuleContext
{
    #region DATABIND
    [SerializeField]
    private string _content = string.Empty;
    #endregion DATABIND

    public MonsterPanel mainController;

    private float remainTime = 10.0f;

    public string Content
    {
        get { return _content; }
        set
        {
            _content = value;
            NotifyProperty("Content", value);
        }
    }

    #region Override

    public override void BeforeShow()
    {
        base.BeforeShow();

        remainTime = 10;
        Content = remainTime.ToString();
    }

    private void Update()
    {
        if (Status == ContextStatus.SHOW && remainTime > 0)
        {
            remainTime -= Time.deltaTime;
            // The cast truncates, so 9.7 s shows "9". Content is only reassigned when that text
            // changes, not on every frame.
            int time = (int)remainTime;

            if (remainTime > 0)
            {
                if (Content != time.ToString())
                {
                    Content = time.ToString();
                }
            }
            else
            {
                Content = "0";
                // After this, remainTime is at most 0, so the outer condition fails on later
                // frames and CheckLose runs once per show; BeforeShow resets the timer to 10.
                CheckLose();
            }
        }
    }

    #endregion Override

    public void CheckLose()
    {
        if (Ref.Battle().model.Mine.Master)
        {
            Ref.Battle().revival.networkView.ClearSegment(Ref.Battle().revival.OnReadyQuit);
            Ref.Battle().revival.networkView.UnLock(Ref.Battle().revival.OnReadyQuit);
            Ref.Battle().revival.runCheckHost = Run.Every(0, 0.5f, HostCheck).AddTo();
        }
        else
        {
            Ref.Battle().revival.OnReadyQuit();
        }
    }

    public void HostCheck()
    {
        if (!Ref.Battle().revival.LoseGame)
            CheckMembersQuit();
    }

    public void CheckMembersQuit()
    {
        int connectedMember = Ref.Battle().members.Where(m => m.Value.IsConnecting && !m.Value.IsNpc).Count();
        // Example: 3 connected human members and CurQuit 2 gives 3 == 2 + 1, which ends the game.
        if (connectedMember == Ref.Battle().revival.CurQuit + 1)
        {
            // The poll is aborted before LoseGame is set; HostCheck also skips the count once
            // LoseGame is true.
            RunUtils.AbortSafe(Ref.Battle().revival.runCheckHost);
            Ref.Battle().revival.LoseGame = true;
            Ref.Battle().battleUI.monsterPanel.AllGiveUp();
        }
    }
}
