/*
 * Plays the arena result sequence: Show stores both sides' total damage from the battle model,
 * zeroes the two labels and starts PlayAnim. On a timeout, PlayAnim shows the timeout panel, waits
 * delay plus delayCount seconds, then counts both labels up from zero over countTime before
 * revealing the result panel. Without a timeout, the result panel is revealed at once. The reveal
 * fires the animator's SHOW trigger and asks the battle UI to play the arena sound.
 */
using System.Collections;
using System.Collections.Generic;
using Battle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArenaResultAnim : MonoBehaviour
{
    public GameObject timeoutObj;
    public GameObject resultObj;

    public Animator resultAnim;

    public TextMeshProUGUI dmgUserLeft;
    public TextMeshProUGUI dmgUserRight;

    private bool isTimeout;

    private float delay = 1.4f;
    private float delayCount = 1.0f;
    private float delayShowResult = 0.2f;
    private float countTime = 0.35f;

    public AttachSound soundTimeout;
    public AttachSound soundCountup;

    private long _dmgMine = 0;
    private long _dmgOpponent = 0;


    public void Show(bool timeout, Battle.Battle model)
    {
        isTimeout = timeout;
        _dmgMine = model.ArenaResult.TotalDamage;
        _dmgOpponent = model.ArenaResult.TotalDamageEnemy;

        dmgUserLeft.text = "0";
        dmgUserRight.text = "0";

        StartCoroutine(PlayAnim());
    }

    IEnumerator PlayAnim()
    {
        if (isTimeout)
        {
            soundTimeout.Play();
            resultObj.SetActive(false);
            timeoutObj.SetActive(true);
            yield return new WaitForSeconds(delay);

            yield return new WaitForSeconds(delayCount);

            // The count-up sound loops only when there is something to count; the check below
            // repeats this condition so Stop pairs with Play.
            if (_dmgMine > 0 || _dmgOpponent > 0)
            {
                soundCountup.Play(true);
            }

            // RunLerp runs beside this coroutine, so the wait below holds it for the same
            // countTime; 1000 damage at progress 0.5 shows "500".
            RunUtil.RunLerp(this, countTime, progress =>
            {
                dmgUserLeft.text = ((int)(_dmgMine * progress)).ToString();
                dmgUserRight.text = ((int)(_dmgOpponent * progress)).ToString();
            });
            yield return new WaitForSeconds(countTime);

            if (_dmgMine > 0 || _dmgOpponent > 0)
            {
                soundCountup.Stop();
                yield return new WaitForSeconds(delayShowResult);
            }
        }

        resultObj.SetActive(true);

        resultAnim.SetTrigger("SHOW");

        Ref.Battle().battleUI.ShowArenaSound();
    }
}
