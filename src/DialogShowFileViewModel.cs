/*
 * Lists each distinct SummonAnimationId from the master summon monster data. When a listed item is
 * clicked, the dialog hides itself and spawns the SkillEffect prefab at that path under the battle
 * UI effect root. PassParams fills lstString, OnAddItem labels the list items in order, and
 * AfterHide destroys the dialog's GameObject.
 */
using System.Collections.Generic;
using System.Linq;
using Battle;
using Foundation.Databinding.Model;
using TMPro;
using UnityEngine;

public class DialogShowFileViewModel : DialogContext {
    public List<TextMeshProUGUI> lstControl = new List<TextMeshProUGUI>();
    
    public ObservableCollection<string> lstString = new ObservableCollection<string>();
    public List<string> lstTest = new List<string>();
    private int curIndex;
    
    public override void PassParams(params object[] args) {
        base.PassParams(args);
        
        // lstTest is cleared here but lstString is not, so each call appends the ids again.
        var query =
            CRUDFactory.GetCRUDByModel<AppData.MasterSummonMonster>().GetListAll().Select(s => s.SummonAnimationId)
                .Distinct();

        lstTest.Clear();
        lstTest.AddRange(query);
        foreach (var s in lstTest) {
            lstString.Add(s);
        }
    }
    
    public void OnAddItem (GameObject obj) {
        var label = obj.GetComponentInChildren<TextMeshProUGUI>();
        // Labels each newly added item with the next string. curIndex is never reset, so the nth
        // item added gets lstString[n].
        label.text = lstString[curIndex];
        curIndex ++;
    }
    
    public void OnCloseClick() {
        DialogCallBack((int) ButtonType.CLOSE);
    }

    public void OnDoItClick() {
        DialogCallBack(1);
    }

    public void OnItemClick (GameObject obj) {
        Hide();

        var path = obj.GetComponentInChildren<TextMeshProUGUI>().text;
        // The clicked item's label text is used as the prefab path to load.
        AssetBundleManager.Instance.LoadPrefab(path, prefab => {
                var effect = prefab.GetComponent<SkillEffect>();
            
            
                effect.effectTarget = Ref.Battle().battleUI.effectRootUi;
                effect.moreEffectsTargets = new Transform[0];
                var eTargetP = effect.effectTarget.position;
                // Full-screen UI effects are placed at x = y = 0, and non-UI ground effects at y =
                // 0. All other effects keep the target's position.
                if (effect.isUI) {
                    if (effect.isFullScreen) {
                        eTargetP.x = eTargetP.y = 0f;
                    }
                } else {
                    if (effect.hasGround) {
                        eTargetP.y = 0f;
                    }
                }

                var go = Instantiate(prefab, eTargetP, Quaternion.identity);
                GameUtil.SetLayer(go, effect.effectTarget.gameObject.layer);
                if (effect.isUI) {
                    GameUtil.SetSortingOrder(go, 40);
                }
                go.transform.SetParent(effect.effectTarget);
                // A zero sizeDelta makes a RectTransform fill exactly the area between its
                // anchors.
                if (go.transform is RectTransform) {
                    (go.transform as RectTransform).sizeDelta = Vector2.zero;
                }

                if (effect.keepLocalScale) {
                    go.transform.localScale = effect.transform.localScale;
                } else {
                    // Dividing by the parent's lossy scale gives the effect a world scale of one.
                    // For example, a target scaled by 2 gives a local scale of 0.5.
                    go.transform.localScale = new Vector3(1 / effect.effectTarget.lossyScale.x,
                        1 / effect.effectTarget.lossyScale.y,
                        1 / effect.effectTarget.lossyScale.z);
                }
                go.SetActive(true);   
        }, null);
    }

    public override void AfterHide() {
        base.AfterHide();
        DestroyImmediate(gameObject);
    }
}
