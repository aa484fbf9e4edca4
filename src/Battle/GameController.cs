/*
 * Spawns three enemy monsters into fixed slots, tracks which one the player has targeted, shifts
 * the camera path when focus moves between enemies or waves, and spawns skill effects on targets
 * with delayed sound. Target changes go through OnPickTarget and ChangeTarget, which are blocked
 * while disablePicktarget is set; that flag is derived from controlsDisabled and a nested hide
 * counter kept by HideTarget. PickTarget does the actual switch and tells each monster whether it
 * is highlighted. Most methods index enemies directly as left, centre and right, so that array
 * must hold at least three entries before they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    public class GameController : ReferSingleton<GameController>
    {
        public GameObject monsterPrefab;
        public Transform enemiesRoot;
        public GameMonster[] enemies;
        public GameObject BlackScreen;
        private GameMonster currentTarget;
        /// <summary>
        /// Nesting depth of HideTarget(true) calls; picking stays blocked while it is above zero.
        /// </summary>
        private int hideTargetCount = 0;
        /// <summary>
        /// Always recomputed as controlsDisabled OR hideTargetCount &gt; 0, so neither source can
        /// unblock picking while the other still holds it.
        /// </summary>
        private bool disablePicktarget = false;
        private bool controlsDisabled = false;
        /// <summary>
        /// Slot positions: the centre slot (z = 7) sits nearer than the two flanks (z = 15).
        /// </summary>
        private static readonly Vector3 INIT_ENEMY_1_POSITION = new Vector3(-6, 0, 15);
        private static readonly Vector3 INIT_ENEMY_2_POSITION = new Vector3(0, 0, 7);
        private static readonly Vector3 INIT_ENEMY_3_POSITION = new Vector3(6, 0, 15);
        /// <summary>
        /// Starts at the centre slot and moves by the applied delta on each SetFocusEnemy call.
        /// </summary>
        private Vector3 currentFocusedEnemyPos = INIT_ENEMY_2_POSITION;
        public Camera camera1;
        public Camera camera2;
        public CamPath camPath;
        public Transform hpCanvas;

        public override void Awake()
        {
            base.Awake();
            // On iPhone X resolutions the first camera is widened to a 90 degree field of view.
            if (GameUtil.bIsIphoneX_Resolution)
            {
                camera1.fieldOfView = 90;
            }
        }

        public void InitEnemies()
        {
            // Without a prefab nothing is spawned and enemies keeps its previous contents.
            if (monsterPrefab != null)
            {
                var enemy1 = GameObject.Instantiate(monsterPrefab);
                enemy1.name = "E1";
                enemy1.transform.SetParent(enemiesRoot);
                enemy1.transform.localPosition = INIT_ENEMY_1_POSITION;
                // The damage UI canvas is the parent of damageEffectRoot; the centre enemy gets
                // sortingOrder 2 so its UI draws over the flanking enemies at 1.
                var uiRoot1 = enemy1.GetComponent<GameMonster>().damageEffectRoot.transform.parent;
                var cv1 = uiRoot1.GetComponent<Canvas>();
                if (cv1 != null)
                {
                    cv1.sortingOrder = 1;
                }
                    

                var enemy2 = GameObject.Instantiate(monsterPrefab);
                enemy2.name = "E2";
                enemy2.transform.SetParent(enemiesRoot);
                enemy2.transform.localPosition = INIT_ENEMY_2_POSITION;
                var uiRoot2 = enemy2.GetComponent<GameMonster>().damageEffectRoot.transform.parent;
                var cv2 = uiRoot2.GetComponent<Canvas>();
                if (cv2 != null)
                    cv2.sortingOrder = 2;

                var enemy3 = GameObject.Instantiate(monsterPrefab);
                enemy3.name = "E3";
                enemy3.transform.SetParent(enemiesRoot);
                enemy3.transform.localPosition = INIT_ENEMY_3_POSITION;
                var uiRoot3 = enemy3.GetComponent<GameMonster>().damageEffectRoot.transform.parent;
                var cv3 = uiRoot3.GetComponent<Canvas>();
                if (cv3 != null)
                    cv3.sortingOrder = 1;

                // Array order matches the slots: 0 left, 1 centre, 2 right.
                enemies = new GameMonster[] { enemy1.GetComponent<GameMonster>(), enemy2.GetComponent<GameMonster>(), enemy3.GetComponent<GameMonster>() };
                for (int i = 0; i < enemies.Length; i++)
                {
                    // Each enemy's uiObjects is moved under the shared hpCanvas.
                    enemies[i].uiObjects.transform.SetParent(hpCanvas);
                }
            }
        }

        public void DisableControls(bool disabled)
        {
            controlsDisabled = disabled;
            // Passing false still leaves picking blocked while any hide is active.
            disablePicktarget = disabled || hideTargetCount > 0;
        }

        public GameMonster GetTarget(bool pickTarget = false)
        {
            // Auto-pick runs only with no current target, trying centre, then left, then right; if
            // all are dead, PickTarget(1) fails its liveness check and null is returned. This path
            // calls PickTarget directly, so it ignores disablePicktarget.
            if (currentTarget == null && pickTarget)
            {
                if (enemies[1].IsAlive())
                {
                    PickTarget(1);
                }
                else if (enemies[0].IsAlive())
                {
                    PickTarget(0);
                }
                else if (enemies[2].IsAlive())
                {
                    PickTarget(2);
                }
                else
                {
                    PickTarget(1);
                }
            }
            return currentTarget;
        }

        public CharacterControl GetTargetControl(bool pickTarget = false)
        {
            var target = GetTarget(pickTarget);
            if (target != null)
            {
                return target.GetComponent<CharacterControl>();
            }
            return null;
        }

        public Character GetTargetCharacter(bool pickTarget = false)
        {
            var targetControl = GetTargetControl(pickTarget);
            if (targetControl != null)
            {
                return targetControl.character;
            }
            return null;
        }

        public void OnPickTarget(GameMonster gameMonster)
        {
            // Player picks arrive here; the tutorial is notified even when picking is blocked or
            // the monster is not in enemies.
            for (int i = 0; i < enemies.Length; i++)
            {
                if (gameMonster == enemies[i])
                {
                    OnPickTarget(i);
                }
            }
            StageTutorial.Instance.OnPickTarget(gameMonster);
        }

        public void OnPickTarget(int index, bool isAlive = true)
        {
            if (!disablePicktarget)
            {
                PickTarget(index, isAlive);
            }
        }

        public void PickTarget(int index, bool isAlive = true)
        {
            // isAlive = false skips the liveness check, letting a dead enemy be targeted.
            if (!isAlive || enemies[index].IsAlive())
            {
                // Picking the current target again toggles it off.
                if (currentTarget == enemies[index])
                {
                    //Untarget check
                    currentTarget.PickTarget(false, true);
                    currentTarget = null;
                }
                else
                {
                    if (currentTarget != null)
                        currentTarget.PickTarget(false, false);
                    currentTarget = enemies[index];
                    currentTarget.PickTarget(true, true);
                }
            }
        }

        public void ChangeTarget()
        {
            if(!disablePicktarget)
            {
                for (int i = 0; i < enemies.Length; i++)
                {
                    if (currentTarget == enemies[i])
                    {
                        // Cycles through the slots, for example from index 2 to (2 + 1) % 3 = 0,
                        // without skipping dead enemies.
                        PickTarget((i + 1) % enemies.Length, false);
                        return;
                    }
                }
                // With no current target, cycling starts at the centre.
                PickTarget(1, false);
            }
            
        }

        public void HideTarget(bool isHiden)
        {
            if (isHiden)
            {
                hideTargetCount++;
                // Only the first nested hide blocks picking and unhighlights the target;
                // currentTarget itself is kept.
                if (hideTargetCount == 1)
                {
                    disablePicktarget = true;
                    if (currentTarget != null)
                        currentTarget.PickTarget(false, false);
                }
            }
            else
            {
                // Unmatched show calls are ignored, so the count never goes negative.
                if (hideTargetCount > 0)
                {
                    hideTargetCount--;
                    if (hideTargetCount == 0)
                    {
                        // Restores to controlsDisabled rather than false, so a
                        // DisableControls(true) made meanwhile still holds, then re-highlights the
                        // kept target.
                        disablePicktarget = controlsDisabled;
                        if (currentTarget != null)
                            currentTarget.PickTarget(true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Hides for a fixed time; overlapping calls nest through hideTargetCount and picking
        /// returns only after the last one ends.
        /// </summary>
        private IEnumerator wHideTarget(float time)
        {
            HideTarget(true);
            yield return new WaitForSeconds(time);
            HideTarget(false);
        }

        public void HideTarget(float time)
        {
            StartCoroutine(wHideTarget(time));
        }

        public void TargetDie(GameMonster gameMonster)
        {
            // Only clears the target; a new one is chosen by the next GetTarget(true).
            if (currentTarget == gameMonster)
            {
                currentTarget.PickTarget(false, false);
                currentTarget = null;
            }
        }

        /// <summary>
        /// Returns attack effect transforms in slot order; by default dead enemies are included.
        /// </summary>
        public Transform[] AllTarget(bool isAlive = false)
        {
            List<Transform> trans = new List<Transform>();
            foreach (var enemy in enemies)
            {
                if (!isAlive || enemy.IsAlive())
                {
                    trans.Add(enemy.GetAttackEffectTransform());
                }
            }
            return trans.ToArray();
        }

        public void SetFocusEnemy(GameMonster enemy, bool isNextWave, float timeFocus = 0)
        {
            // Example: focus at (0,0,7) moving to an enemy at (6,0,15) gives a delta of (6,0,8).
            // For a new wave the enemies are translated by -8 along their own z axis and the
            // camera moves only (6,0,0); otherwise the camera moves the full delta.
            Vector3 focusedPos = enemy.transform.position;
            Vector3 v3Delta = focusedPos - currentFocusedEnemyPos;
            if (isNextWave)
            {
                foreach (var item in enemies)
                {
                    item.transform.Translate(0, 0, -v3Delta.z);
                }
                v3Delta.z = 0;
            }
            Instance.camPath.TranslateAll(v3Delta, true, timeFocus);
            currentFocusedEnemyPos += v3Delta;
        }

        public GameMonster GetCameraTargetEnemy()
        {
            // The centre is returned unless it is dead and exactly one flank lives; with both
            // flanks alive or both dead the dead centre is still returned.
            GameMonster GetTargetComp = enemies[1];
            if (!enemies[1].IsAlive())
            {
                if (!enemies[0].IsAlive() && enemies[2].IsAlive())
                {
                    GetTargetComp = enemies[2];
                }
                else if (!enemies[2].IsAlive() && enemies[0].IsAlive())
                {
                    GetTargetComp = enemies[0];
                }
            }
            return GetTargetComp;
        }

        public void OnCamera(bool isOn)
        {
            camera1.enabled = isOn;
            camera2.enabled = isOn;
        }

        public static bool IsInstance()
        {
            return ReferSingleton<GameController>.Instance != null;
        }

        /// <summary>
        /// Also callable from the inspector context menu; the cache component is fetched before the
        /// UI is deactivated, then its images are cleared.
        /// </summary>
        [ContextMenu("HideHpControl")]
        public void HideHpControl()
        {
            foreach (var enemy in enemies)
            {
                var clearCache = enemy.uiObjects.GetComponent<ImageClearCache>();
                enemy.uiObjects.SetActiveIfNot(active: false);
                if (clearCache != null)
                {
                    clearCache.ClearAll();
                }
            }
        }

        public void ShowSkillEffect(BattleControl battleControl, GameObject prefab, Transform target, Transform[] moreTargets = null, string soundId = null, bool isFever = false, AppData.MasterSkillEffect masterSkillEffect = null) //masterSkillEffect isn't null if isFever is true
        {
            // UI effects climb from the target to the nearest ancestor holding a Canvas, or to the
            // root if none has one.
            if (prefab.transform is RectTransform)
            { 
                while (target.GetComponent<Canvas>() == null && target.parent != null)
                    target = target.parent;
            }

            // The targets are assigned on the prefab's own SkillEffect before Instantiate, not on
            // the clone.
            SkillEffect skillEffect = prefab.GetComponent<SkillEffect>();

            GameObject go;
            skillEffect.effectTarget = target;
            skillEffect.moreEffectsTargets = moreTargets ?? new Transform[0];
            var pos = target.position;
            // Full-screen UI effects spawn at x = y = 0; grounded world effects are dropped to y =
            // 0.
            if (skillEffect.isUI && skillEffect.isFullScreen)
                pos.x = pos.y = 0;
            else if (!skillEffect.isUI && skillEffect.hasGround)
                pos.y = 0;
            go = GameObject.Instantiate(prefab, pos, Quaternion.identity);
            // The clone's audio is stopped and kept from playing on activation; wShowSkillEffect
            // plays it later with ducking.
            var source = go.GetComponent<AudioSource>();
            if (source != null)
            {
                source.playOnAwake = false;
                source.Stop();
            }
            go.name = prefab.name;
            GameUtil.SetLayer(go, target.gameObject.layer);

            if (skillEffect.isUI)
            {
                // UI effects get sorting order 40, above the enemy UI canvases at 1 and 2.
                GameUtil.SetSortingOrder(go, 40);
            }
            go.transform.SetParent(target);
            if (go.transform is RectTransform)
            {
                var rectTransform = go.transform as RectTransform;
                rectTransform.sizeDelta = Vector2.zero;
            }
            if (skillEffect.keepLocalScale)
            {
                go.transform.localScale = skillEffect.transform.localScale;
            }
            else
            {
                // Cancels the target's world scale so the effect keeps unit size, for example
                // lossyScale (2,2,2) gives localScale (0.5,0.5,0.5).
                go.transform.localScale = new Vector3(1 / target.lossyScale.x, 1 / target.lossyScale.y, 1 / target.lossyScale.z);
            }
            go.SetActive(true);

            if (GameUtil.bIsIphoneX_Resolution)
            {
                // On iPhone X resolutions, effects whose name starts with "Co-" override the scale
                // above with a fixed 560.
                if (go.name.StartsWith("Co-"))
                {
                    go.transform.localScale = new Vector3(560, 560, 560);
                }
            }
            

            // The clone's SkillEffect is passed, so its own AudioSource is the one played.
            StartCoroutine(wShowSkillEffect(battleControl, go.GetComponent<SkillEffect>(), soundId, isFever, masterSkillEffect));
        }

        private IEnumerator wShowSkillEffect(BattleControl battleControl, SkillEffect skillEffect, string soundId = null, bool isFever = false, AppData.MasterSkillEffect masterSkillEffect = null)
        {
            // Sound waits for the effect's camera delay so it lines up with the visual.
            yield return new WaitForSeconds(skillEffect.GetDelayTimeForCamera());

            // Fever skills play their sound through feverControl; otherwise a valid soundId plays
            // at this controller, then the effect's own source plays with ducking at 0.9.
            if (isFever)
            {
                battleControl.feverControl.PlaySkillEffectSound(masterSkillEffect);
            }
            else if (skillEffect != null)
            {
                if (soundId.IsValideId())
                {
                    AutoDestroySound.Play(soundId, transform);
                }

                var source = skillEffect.GetComponent<AudioSource>();
                if (source != null)
                {
                    SoundManager._Instance.PlayWithDucking(source, true, 0.9f);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            monsterPrefab = null;
            // Only in play mode, image caches are cleared on every child, including inactive ones.
            if (Application.isPlaying)
            {
                var clearCaches = GetComponentsInChildren<ImageClearCache>(true);
                foreach (var clearCache in clearCaches)
                {
                    clearCache.ClearAll();
                }
            }
        }
    }
}
