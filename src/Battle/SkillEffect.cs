/*
 * Runs a skill's visual effect on a timer and destroys its own object when the timer runs out. If
 * both a camera and a camera target are set, Awake hides the other active children and Start hides
 * the camera pair too, hands them to the GameController's camera path, and Update turns them all
 * back on once the camera delay has passed. Update also fades the background out and back in at
 * set times. It places each extra effect at its target once that effect's start time is reached.
 * Start reads moreEffectsTargets, so it has to be assigned before the first frame.
 */
namespace Battle
{
    using System.Collections.Generic;
    using UnityEngine;

    public class SkillEffect : MonoBehaviour
    {
        private const float EFFECT_UI_OFFSET_Z = 0;

        /// <summary>
        /// Remaining lifetime in seconds, set in Start to the total effect time and counted down in
        /// Update; the object is destroyed at zero or below.
        /// </summary>
        private float timer;
        private float delayForCameraTimer;
        private float backgroundTimer;
        /// <summary>
        /// Counts up from zero and is compared with GetEffectStart to decide when each extra effect
        /// appears.
        /// </summary>
        private float moreEffectTimer;

        private Transform shakeTransform;

        public bool isUI;

        public bool isAOE;

        public bool isFullScreen;

        public bool keepLocalScale;

        [HideInInspector]
        public Transform effectTarget;

        public float effectTime;

        public const float delayTimeForCamera = 0.15f;

        public float hideBackgroundTime;

        public float showBackgroundTime;

        public GameObject camera;

        public GameObject cameraTarget;

        /// <summary>
        /// moreEffectsStarts, moreEffectsTimes and moreEffectsHasGrounds are read with the same
        /// index as this array, so they need at least as many entries.
        /// </summary>
        public GameObject[] moreEffects;

        [HideInInspector]
        public Transform[] moreEffectsTargets;

        public float[] moreEffectsStarts;

        public float[] moreEffectsTimes;

        public bool[] moreEffectsHasGrounds;

        public bool hasGround = true;

        /// <summary>
        /// Children hidden during the camera delay and shown together when it ends: the other
        /// active children from Awake, plus the camera and its target from Start.
        /// </summary>
        private List<Transform> childrenDelayForCamera = new List<Transform>();

        public float hideBackgroundFadeTime = 0.3f;

        public float showBackgroundFadeTime = 0.3f;

        /// <summary>
        /// Targets whose effect has already been placed, so each target is handled once; if one
        /// Transform appears at two indices, only the first of them is shown.
        /// </summary>
        private List<Transform> moreEffectsTargetsShown = new List<Transform>();

        public float GetDelayTimeForCamera()
        {
            if (this.HasCamera())
            {
                return delayTimeForCamera;
            }

            return 0;
        }

        /// <summary>
        /// Starts from effectTime and raises it to the latest end among the first moreTargetsCount
        /// extra effects. With a camera (delay 0.15), effectTime 1.0, start 0.5 and time 1.0, the
        /// end is 1.65, so the result is 1.65.
        /// </summary>
        private float GetShowingEffectTime(int moreTargetsCount = 0)
        {
            float showingEffectTime = this.effectTime;
            for (int i = 0; i < this.moreEffects.Length && i < moreTargetsCount; i++)
            {
                float effectEnd = this.GetEffectEnd(i);
                if (showingEffectTime < effectEnd)
                {
                    showingEffectTime = effectEnd;
                }
            }

            return showingEffectTime;
        }

        public float GetTotalEffectTime(int moreTargetsCount = 0)
        {
            // The camera delay is added on top of the showing time, which already holds it through
            // the effect ends: the example above gives 0.15 + 1.65 = 1.8.
            return GetDelayTimeForCamera() + GetShowingEffectTime(moreTargetsCount);
        }

        public float GetEffectStart(int effectIndex)
        {
            float start = GetDelayTimeForCamera();
            // An index past the extra effects returns only the camera delay, with no offset added.
            if (this.moreEffects.Length > effectIndex)
            {
                start += this.moreEffectsStarts[effectIndex];
            }

            return start;
        }

        public float GetEffectEnd(int effectIndex)
        {
            float end = GetDelayTimeForCamera();
            if (this.moreEffects.Length > effectIndex)
            {
                end += this.moreEffectsStarts[effectIndex] + this.moreEffectsTimes[effectIndex];
            }

            return end;
        }

        public bool HasCamera()
        {
            return this.camera != null && this.cameraTarget != null;
        }

        private void Awake()
        {
            this.shakeTransform = transform.Find("shake");

            if (this.HasCamera())
            {
                this.delayForCameraTimer = delayTimeForCamera;

                for (var i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    // The camera and its target are left out here because Start hides them itself
                    // and adds them to the list.
                    if (child != camera.transform
                        && child != cameraTarget.transform
                        && child.gameObject.activeSelf)
                    {
                        child.gameObject.SetActive(false);
                        childrenDelayForCamera.Add(child);
                    }
                }
            }
        }

        private void Start()
        {
            float totalTime = GetTotalEffectTime(moreEffectsTargets.Length);
            this.timer = totalTime;
            // Moves both background times later by however much the total exceeds effectTime, e.g.
            // 1.8 - 1.0 = 0.8 seconds.
            this.hideBackgroundTime += totalTime - this.effectTime;
            this.showBackgroundTime += totalTime - this.effectTime;

            if (this.HasCamera())
            {
                if (ReferSingleton<GameController>.Instance != null)
                {
                    ReferSingleton<GameController>.Instance.camPath.FollowTransformAndTarget(
                        this.camera.transform,
                        this.cameraTarget.transform,
                        totalTime,
                        GetDelayTimeForCamera());
                }

                // Hidden only after their transforms have been handed to the camera path; they
                // become active again with the other children when the delay ends.
                this.camera.SetActive(false);
                this.childrenDelayForCamera.Add(this.camera.transform);

                this.cameraTarget.SetActive(false);
                this.childrenDelayForCamera.Add(this.cameraTarget.transform);
            }

            if (shakeTransform != null
                && ReferSingleton<GameController>.Instance != null)
            {
                ReferSingleton<GameController>.Instance.camPath.ShakeFollowTransform(shakeTransform, 0f);
            }
        }

        private void Update()
        {
            this.timer -= Time.deltaTime;
            this.moreEffectTimer += Time.deltaTime;

            // The timer is only positive when a camera exists, so without one the children are
            // never hidden and this block is skipped.
            if (delayForCameraTimer > 0)
            {
                this.delayForCameraTimer -= Time.deltaTime;
                if (delayForCameraTimer <= 0)
                {
                    foreach (var child in childrenDelayForCamera)
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }

            // Stops counting once the show time is reached. Comparing the old and new timer values
            // catches each threshold as it is crossed, so each fade call is made once.
            if (backgroundTimer < showBackgroundTime)
            {
                var oldTimer = backgroundTimer;
                this.backgroundTimer += Time.deltaTime;
                if (oldTimer < hideBackgroundTime
                    && backgroundTimer >= hideBackgroundTime)
                {
                    if (ReferSingleton<GameController>.Instance != null)
                    {
                        ReferSingleton<GameController>.Instance.camPath.SetFadeBackground(true, this.hideBackgroundFadeTime);
                    }
                }
                if (oldTimer < showBackgroundTime
                    && backgroundTimer >= showBackgroundTime)
                {
                    if (ReferSingleton<GameController>.Instance != null)
                    {
                        ReferSingleton<GameController>.Instance.camPath.SetFadeBackground(false, this.showBackgroundFadeTime);
                    }
                }
            }

            for (var i = 0; i < this.moreEffects.Length; i++)
            {
                var effect = this.moreEffects[i];
                Transform effectTarget = null;
                if (i < this.moreEffectsTargets.Length)
                {
                    effectTarget = this.moreEffectsTargets[i];
                }

                if (effectTarget != null)
                {
                    // An effect is placed only when the elapsed time has reached its start and its
                    // target has not been shown yet.
                    if (!moreEffectsTargetsShown.Contains(effectTarget)
                        && moreEffectTimer >= GetEffectStart(i))
                    {
                        moreEffectsTargetsShown.Add(effectTarget);
                        if (effect != null)
                        {
                            effect.SetActive(true);

                            var pos = effectTarget.position;
                            if (this.isUI)
                            {
                                // there's a simple LWF Canvas to render UI effect
                                // so no z value here
                                pos.z = pos.z;
                            }

                            // Grounded effects are moved onto the y = 0 plane under the target
                            // instead of at the target's own height.
                            if (this.moreEffectsHasGrounds[i])
                            {
                                pos.y = 0;
                            }
                            effect.transform.position = pos;
                            
                            GameUtil.ActiveObject(effect, false);
                            GameUtil.ActiveObject(effect, true);
                        }
                    }
                }
                else
                {
                    // With no target, a non-UI effect is passed to ActiveObject with false on
                    // every frame.
                    if (!this.isUI)
                    {
                        GameUtil.ActiveObject(effect, false);
                    }
                }
            }

            if (this.timer <= 0)
            {
                GameUtil.DestroyObj(this.gameObject, false);
            }
        }
    }
}
