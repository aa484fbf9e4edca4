/*
 * Shows a countdown bar for a roulette turn. The bar slides in, then shrinks and counts down each
 * frame from timer seconds, and it calls OnTimeOutAction when the count reaches zero. Active
 * restarts the per-frame run, aborting any run still in progress, while Stop aborts it and slides
 * the bar out. SetPause freezes the countdown without stopping the run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace Battle
{
    public class RouletteTimeout : MonoBehaviour
    {
        [HideInInspector] public CharacterControl charControl;
        public GameObject goPositon;
        public Image sprProcess;
        public TextMeshProUGUI lbTimeRemain;
        private Run runEachFrame;
        public Action OnTimeOutAction;
        private float maxWidth;
        private bool isPause;
        private float remainTime;
        public float timer = 20f;
        public GameObject hurryObj;

        void Start()
        {
            // The full bar width is read once here; the bar is later scaled in proportion to the
            // remaining time.
            maxWidth = sprProcess.rectTransform.sizeDelta.x;
            hurryObj.SetActive(false);
        }

        [ContextMenu("Active")]
        public void Active(Player player)
        {
            gameObject.SetActive(true);
            LeanTween.moveLocal(this.goPositon, Vector3.zero, 0.5f);
            remainTime = timer;
            // A countdown that is still running is logged as an error and aborted, so two runs
            // never decrement remainTime at once.
            if (runEachFrame != null && !runEachFrame.isDone)
            {
                Logger.LogErrorFormat(this.gameObject, "TimeOut Has Run InProcess");
                runEachFrame.Abort();
            }

            runEachFrame = RunUtils.AddTo(Run.EachFrame(InProcess));
            hurryObj.SetActive(false);
            // The hurry indicator appears 3 s after activation, and only on the local player's
            // turn.
            if (player != null && player.IsMine)
            {
                RunUtils.AddTo(Run.After(3f, () =>
                {
                    hurryObj.SetActive(true);
                }));
            }
        }

        void InProcess()
        {
            if (isPause == false)
            {
                remainTime -= Time.deltaTime;
                if (remainTime < 0) remainTime = 0;

                // Shows whole seconds, truncated and padded to two digits: 7.9 s left shows "07".
                lbTimeRemain.text = string.Format("{0:00}", (int) remainTime);

                if (remainTime <= 0)
                {
                    // TimeOut calls Stop, which aborts this run, so the timeout action fires once
                    // per activation.
                    TimeOut();
                }

                #region Animation Process

                Vector2 sizeDelta = sprProcess.rectTransform.sizeDelta;
                // With timer 20 and 5 s left the bar is a quarter of maxWidth; the clamp below
                // covers remainTime above timer.
                sizeDelta.x = (remainTime / timer) * maxWidth;

                if (sizeDelta.x > maxWidth)
                {
                    sizeDelta.x = maxWidth;
                }

                sprProcess.rectTransform.sizeDelta = sizeDelta;

                #endregion
            }
        }

        void TimeOut()
        {
            Stop();
            if (OnTimeOutAction != null)
            {
                OnTimeOutAction();
            }
        }

        [ContextMenu("Stop")]
        public void Stop()
        {
            if (runEachFrame != null)
            {
                runEachFrame.Abort();
            }
            
            // Slides the panel 500 units to the right rather than deactivating it.
            LeanTween.moveLocal(this.goPositon, UnityEngine.Vector3.right * 500, 0.5f);
            this.hurryObj.SetActive(false);
        }

        public void SetPause(bool isPause)
        {
            this.isPause = isPause;
        }
    }
}
