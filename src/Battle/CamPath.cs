/*
 * Drives the battle camera rig: coroutines move a look-at target and the road animator's transform
 * between an animator-driven normal pose and focused poses, and a three-value state stops moves
 * from overlapping. wFollowTransformAndTarget and wMoveToFocus disable the road animator and end
 * in Focused; wUnFocus lerps back to the stored origin, field of view and saved road pose,
 * re-enables both animators and returns to Normal. LateUpdate aims lookAt at target every frame,
 * unless the end-game animation has started, and then updates the registered billboards. Other
 * helpers punch-shake the rig with LeanTween, swap and fade the background, and scroll road
 * textures during the intro and next-wave animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    public class CamPath : MonoBehaviour
    {
        /// <summary>
        /// Focusing marks a move in progress; each focus or unfocus coroutine exits at once if it
        /// sees Focusing, so a second request made during a move is dropped, not queued.
        /// </summary>
        private enum CameraState
        {
            Normal,
            Focusing,
            Focused,
        }

        /// <summary>
        /// Update reads this once per frame and clears it before calling Shake, so each time it is
        /// set to true gives exactly one shake.
        /// </summary>
        public bool shake;
        /// <summary>
        /// Filled through AddBillboardObject; destroyed entries are pruned in LateUpdate before the
        /// rest are updated.
        /// </summary>
        private List<CameraFacingBillboard> billboardObjects = new List<CameraFacingBillboard>();

        private const float SHAKE_DURATION      = 0.3f;
        private const float SHAKE_STEP_DURATION = 0.2f;

        /// <summary>
        /// With shakeValue 1, Shake punches position by (0.05, 0.05, 0.05) and rotation by (2, 2,
        /// 2) degrees.
        /// </summary>
        private const float SHAKE_POSITION_MAGNITUDE = 0.05f;
        private const float SHAKE_ROTATION_MAGNITUDE = 2.00f;

        public const float TIME_FOCUS = 0.15f;

        public Animator cameraRoadAnimator;
        public Animator cameraAnimator;

        public Transform lookAt;
        public Transform target;
        public Transform defaultTarget;

        public Camera gameCamera;
        public Camera backgroundCamera;
        public GameObject backgroundFader;

        //save state original position
        private Vector3 originPosition;
        private float originFieldOfView;
        /// <summary>
        /// Road pose that wUnFocus returns to; the only values assigned in this class are zero, set
        /// when a focus starts from Normal.
        /// </summary>
        private Vector3 savedRoadAnimatorLocalPosition;
        private Vector3 savedRoadAnimatorLocalRotation;
        private CameraState state;

        /// <summary>
        /// Each flag is set while its punch tween runs and cleared in that tween's completion
        /// callback, so Shake never stacks a second position or rotation tween.
        /// </summary>
        private bool isBeingShakePosCritical;
        private bool isBeingShakeRotateCritical;

        private const int BACKGROUND_LAYER = 9;

        public Transform backgroundRoot;
        public GameObject backgroundDepthMask;

        void Awake()
        {
            // The rig's resting world position; TranslateAll shifts it, and the focus and unfocus
            // coroutines move the rig back to it.
            originPosition = transform.position;
            originFieldOfView = gameCamera.fieldOfView;
            // The intro road scroll waits in its coroutine until backgroundRoot has a child, so
            // this can run before any background is set.
            StartAnimation();
        }

        void Update()
        {
            if (shake)
            {
                shake = false;
                Shake();
            }
        }

        /// <summary>
        /// Set by EndGameAnimation; once it is true, LateUpdate stops overwriting lookAt's
        /// rotation, which leaves the end-game tween in control.
        /// </summary>
        bool endGame = false;

        void LateUpdate()
        {
            // Keeps the background layer's zoom matched to the game camera's zoom, including
            // during the FOV lerp in wUnFocus.
            backgroundCamera.fieldOfView = gameCamera.fieldOfView;//follow main camera's fieldOfView

            if (target != null && !endGame)
            {
                lookAt.rotation = Quaternion.LookRotation(target.position - lookAt.position);
            }

            // Destroyed Unity objects compare equal to null, so this drops billboards destroyed
            // since the last frame before DoUpdate is called on them.
            billboardObjects.RemoveAll((item) => item == null);

            for (int i = 0; i < billboardObjects.Count; i++)
            {
                billboardObjects[i].DoUpdate();
            }
        }

        public void AddBillboardObject(CameraFacingBillboard billboard)
        {
            billboardObjects.Add(billboard);
        }

        /// <summary>
        /// This overload's moveTime default of 1 is always passed on, so the coroutine's TIME_FOCUS
        /// default does not apply here; with time 0 the loop is skipped and the rig snaps straight
        /// to the end pose.
        /// </summary>
        public void FollowTransformAndTarget(Transform transform, Transform target, float time = 0, float moveTime = 1)
        {
            StartCoroutine(wFollowTransformAndTarget(transform, target, time, moveTime));
        }

        public void StopFollowTransformAndTarget()
        {
            // The follow loop requires Focusing, so this ends it at its next check; the coroutine
            // then snaps to the final positions.
            state = CameraState.Focused;
        }

        /// <summary>
        /// The lerp factor rises from 0 to 1 over moveTime and then stays 1, so after that the rig
        /// keeps tracking the moving transforms until time runs out. Example: moveTime 0.15, 0.075
        /// s in, the factor is 0.5.
        /// </summary>
        private IEnumerator wFollowTransformAndTarget(Transform newCameraTransform, Transform followedTarget, float time = 0, float moveTime = TIME_FOCUS)
        {
            //avoid start 2 same coroutine
            if (state == CameraState.Focusing)
            {
                yield break;
            }

            if (state == CameraState.Normal)
            {
                savedRoadAnimatorLocalPosition = Vector3.zero;
                savedRoadAnimatorLocalRotation = Vector3.zero;
            }

            cameraRoadAnimator.enabled = false;
            cameraAnimator.enabled = false;
            state = CameraState.Focusing;

            var timer = 0f;
            var moveTimer = 0f;
            // Start points are captured once, so each frame interpolates from fixed origins toward
            // destinations that can move.
            var currentTargetPosition = target.position;
            var currentCameraPosition = gameCamera.transform.position;

            while (state == CameraState.Focusing && timer < time && newCameraTransform != null && followedTarget != null)
            {
                var clamp = moveTimer < moveTime ? moveTimer / moveTime : 1f;
                target.position = Vector3.Lerp(currentTargetPosition, followedTarget.position, clamp);
                var updateCameraPosition = Vector3.Lerp(currentCameraPosition, newCameraTransform.position, clamp);
                // Moves the road animator's transform by the world-space gap between the camera's
                // current position and the lerped point.
                cameraRoadAnimator.transform.Translate(updateCameraPosition - gameCamera.transform.position, Space.World);
                yield return null;
                // The timers advance after the yield, so the first frame uses a factor of 0.
                timer += Time.deltaTime;
                moveTimer += Time.deltaTime;
            }

            // The loop can also end because a followed transform was destroyed, so the final snap
            // checks each one for null.
            if (followedTarget != null)
            {
                target.position = followedTarget.position;
            }
            if (newCameraTransform != null)
            {
                cameraRoadAnimator.transform.Translate(newCameraTransform.position - gameCamera.transform.position, Space.World);
            }

            state = CameraState.Focused;
        }

        public void MoveToFocus(Vector3 newTargetPosition, Vector3 newPosition, float zoomFactor = 1f, float time = TIME_FOCUS)
        {
            StartCoroutine(wMoveToFocus(newTargetPosition, newPosition, zoomFactor, time));
        }

        /// <summary>
        /// Over time, lerps target toward newTargetPosition, the rig back to originPosition and the
        /// road animator to newPosition, then snaps to the exact values, because the last frame's
        /// factor stays below 1.
        /// </summary>
        private IEnumerator wMoveToFocus(Vector3 newTargetPosition, Vector3 newPosition, float zoomFactor = 1f, float time = TIME_FOCUS)
        {
            //avoid start 2 same coroutine
            if (state == CameraState.Focusing)
            {
                yield break;
            }

            if (state == CameraState.Normal)
            {
                savedRoadAnimatorLocalPosition = Vector3.zero;
                savedRoadAnimatorLocalRotation = Vector3.zero;
            }

            // Only the road animator is disabled here; wFollowTransformAndTarget also disables
            // cameraAnimator.
            cameraRoadAnimator.enabled = false;
            state = CameraState.Focusing;

            float deltaTime = 0.0f;
            Vector3 currentTargetPosition = target.position;
            Vector3 currentPosition = transform.position;
            Vector3 currentCameraRoadPosition = cameraRoadAnimator.transform.position;

            while (deltaTime < time)
            {
                // Example: time 0.15 and 0.05 s elapsed gives t of about 0.33.
                var t = deltaTime / time;
                target.position = Vector3.Lerp(currentTargetPosition, newTargetPosition, t);
                transform.position = Vector3.Lerp(currentPosition, originPosition, t);
                cameraRoadAnimator.transform.position = Vector3.Lerp(currentCameraRoadPosition, newPosition, t);

                yield return null;

                deltaTime += Time.deltaTime;
            }

            target.position = newTargetPosition;
            transform.position = originPosition;
            cameraRoadAnimator.transform.position = newPosition;

            state = CameraState.Focused;
        }

        /// <summary>
        /// The target keeps newTransform's x and y but takes the rig's z, while the road animator
        /// goes to newTransform's full position. Example: newTransform (3, 1, 8), rig z -10, so
        /// target becomes (3, 1, -10).
        /// </summary>
        public void Focus(Transform newTransform, float zoomFactor = 1f, float time = 1f)
        {
            var positionCamera = newTransform.position;
            positionCamera.z = transform.position.z;
            StartCoroutine(wMoveToFocus(positionCamera, newTransform.position, zoomFactor, time));
        }

        /// <summary>
        /// Only the x difference is used, applied to both the target and cameraAnimator's position
        /// (the road animator is sent there). Example: target x 2, requested x 5, so delta is (3,
        /// 0, 0) and y and z stay unchanged.
        /// </summary>
        public void MoveToLookTarget(Vector3 newTargetPosition, float time = TIME_FOCUS)
        {
            var delta = new Vector3((newTargetPosition - target.position).x, 0, 0);
            MoveToFocus(target.position + delta, cameraAnimator.transform.position + delta, 1.0f, time);
        }

        public bool IsFocused()
        {
            return state == CameraState.Focused;
        }

        public void UnFocus(float time = TIME_FOCUS)
        {
            StartCoroutine(wUnFocus(time));
        }

        /// <summary>
        /// Runs from any state other than Focusing, including Normal; after the lerp and snap it
        /// re-enables both animators and restarts onBattle.
        /// </summary>
        private IEnumerator wUnFocus(float time = TIME_FOCUS)
        {
            //avoid start 2 same coroutine
            if (state == CameraState.Focusing)
            {
                yield break;
            }

            state = CameraState.Focusing;

            float deltaTime = 0.0f;
            float currentFieldOfView = gameCamera.fieldOfView;
            Vector3 currentTargetPosition = target.position;
            Vector3 currentPosition = transform.position;
            Vector3 currentCameraRoadLocalPosition = cameraRoadAnimator.transform.localPosition;
            Vector3 currentCameraRoadLocalRotation = cameraRoadAnimator.transform.localEulerAngles;

            while (deltaTime < time)
            {
                var t = deltaTime / time;
                gameCamera.fieldOfView = Mathf.Lerp(currentFieldOfView, originFieldOfView, t);
                target.position = Vector3.Lerp(currentTargetPosition, defaultTarget.position, t);
                transform.position = Vector3.Lerp(currentPosition, originPosition, t);
                cameraRoadAnimator.transform.localPosition = Vector3.Lerp(currentCameraRoadLocalPosition, savedRoadAnimatorLocalPosition, t);
                cameraRoadAnimator.transform.localEulerAngles = Vector3.Lerp(currentCameraRoadLocalRotation, savedRoadAnimatorLocalRotation, t);

                yield return null;

                deltaTime += Time.deltaTime;
            }

            gameCamera.fieldOfView = originFieldOfView;
            target.position = defaultTarget.position;
            transform.position = originPosition;
            cameraRoadAnimator.transform.localPosition = savedRoadAnimatorLocalPosition;
            cameraRoadAnimator.transform.localEulerAngles = savedRoadAnimatorLocalRotation;

            cameraRoadAnimator.enabled = true;
            // Normalized time 0 restarts "onBattle" on layer 0 from its first frame.
            cameraRoadAnimator.Play("onBattle", 0, 0);
            cameraAnimator.enabled = true;

            state = CameraState.Normal;
        }

        /// <summary>
        /// Shifts only the stored rest points; the rig moves to them when an unfocus runs, either
        /// immediately (unfocus true) or later.
        /// </summary>
        public void TranslateAll(Vector3 distance, bool unfocus = false, float unfocusTime = 1f)
        {
            originPosition += distance;
            defaultTarget.position += distance;

            if (unfocus)
            {
                UnFocus(unfocusTime);
            }
        }

        public void TranslateTarget(Vector3 distance, float time = 1)
        {
            // Runs outside the state machine; LateUpdate keeps aiming lookAt at target while the
            // tween moves it.
            LeanTween.move(target.gameObject, target.position + distance, time).setEase(LeanTweenType.easeInSine);
        }

        /// <summary>
        /// A call made while a tween of either kind is still running skips that kind and starts
        /// only the other.
        /// </summary>
        public void Shake(float shakeValue = 1)
        {
            if (!isBeingShakePosCritical)
            {
                isBeingShakePosCritical = true;
                LeanTween.move(gameObject, Vector3.one * shakeValue * SHAKE_POSITION_MAGNITUDE, SHAKE_DURATION).setEase(LeanTweenType.punch).setOnComplete(() => { isBeingShakePosCritical = false; });
            }
            if (!isBeingShakeRotateCritical)
            {
                isBeingShakeRotateCritical = true;
                LeanTween.rotate(gameObject, Vector3.one * shakeValue * SHAKE_ROTATION_MAGNITUDE, SHAKE_DURATION).setEase(LeanTweenType.punch).setOnComplete(() => { isBeingShakeRotateCritical = false; });
            }
        }

        /// <summary>
        /// Shake camera follow by target for time in seconds.
        /// </summary>
        /// <param name="duration">0: shake follow target until target destroyed. >0: shake follow target for time in seconds.</param>
        public void ShakeFollowTransform(Transform followingTransform = null, float duration = 0)
        {
            // A null transform with duration 0 would leave the coroutine's loop nothing to do, so
            // no coroutine is started.
            if (followingTransform == null && duration == 0)
            {
                return;
            }
            StartCoroutine(wShakeFollowTransform(followingTransform, duration));
        }

        private IEnumerator wShakeFollowTransform(Transform followingTransform = null, float duration = 0)
        {
            // Duration 0 means repeat until the followed transform is destroyed: one step every
            // 0.2 s plus one frame.
            if (duration == 0)
            {
                while (followingTransform != null)
                {
                    ShakeUpdate(followingTransform, SHAKE_STEP_DURATION);
                    yield return new WaitForSeconds(SHAKE_STEP_DURATION);
                    yield return null;
                }
            }
            else
            {
                // Steps are 0.2 s, and the last one is shorter. Example: 0.5 gives steps of 0.2,
                // 0.2 and about 0.1, and then duration goes negative and the loop exits.
                while (duration >= 0)
                {
                    var stepDuration = duration > SHAKE_STEP_DURATION ? SHAKE_STEP_DURATION : duration;
                    ShakeUpdate(followingTransform, stepDuration);
                    yield return new WaitForSeconds(stepDuration);
                    yield return null;
                    duration -= SHAKE_STEP_DURATION;
                }
            }
        }

        public void ShakeUpdate(Transform followingTransform = null, float stepDuration = SHAKE_STEP_DURATION)
        {
            // Without a transform, both punches use (1, 1, 1); with one, its local position and
            // Euler rotation become the punch amounts.
            Vector3 targetLocalPosition = followingTransform != null ? followingTransform.localPosition : Vector3.one;
            Vector3 targetLocalRotation = followingTransform != null ? followingTransform.localRotation.eulerAngles : Vector3.one;

            // A punch fires only when the x component is positive; rotation x from eulerAngles is
            // in 0–360, so only exactly 0 skips it.
            if (targetLocalPosition.x > 0)
            {
                LeanTween.move(gameObject, targetLocalPosition, stepDuration).setEase(LeanTweenType.punch);
            }
            if (targetLocalRotation.x > 0)
            {
                LeanTween.rotate(gameObject, targetLocalRotation, stepDuration).setEase(LeanTweenType.punch);
            }
            if (followingTransform != null)
            {
                // Scale is punched only when the followed x scale exceeds 1.
                if (followingTransform.localScale.x > 1)
                {
                    LeanTween.scale(gameObject, followingTransform.localScale, stepDuration).setEase(LeanTweenType.punch);
                }
            }
        }

        public void ChangeBackground(GameObject bgPrefab)
        {
            //remove all children under background
            for (int i = 0; i < backgroundRoot.childCount; i++)
            {
                Transform child = backgroundRoot.GetChild(i);
                GameUtil.DestroyObj(child.gameObject, false);
            }

            //init new background prefab
            var bg = GameObject.Instantiate(bgPrefab);
            // Instantiate appends "(Clone)" to the name; resetting it lets GetBackgorundName
            // report the prefab's name.
            bg.name = bgPrefab.name;

            //change all children layer of background
            GameUtil.SetLayer(bg, BACKGROUND_LAYER);

            //set background of campath border to newbackground
            bg.transform.SetParent(backgroundRoot);

            //active backgrond
            bg.SetActive(true);
        }

        public string GetBackgorundName()
        {
            // Returns the first child's name, or null when no background exists.
            return backgroundRoot.childCount > 0 ? backgroundRoot.GetChild(0).name : null;
        }

        public void SetFadeBackground(bool hideBackground, float fadeTime)
        {
            StartCoroutine(wSetFadeBackground(hideBackground, fadeTime));
        }

        private IEnumerator wSetFadeBackground(bool hideBackground, float fadeTime)
        {
            if (hideBackground)
            {
                backgroundFader.SetActive(true);
                // The fade-in starts from fully transparent, whatever colour the fader had before.
                backgroundFader.GetComponent<MeshRenderer>().material.color = Color.clear;
                backgroundDepthMask.SetActive(false);

                LeanTween.color(backgroundFader, Color.black, fadeTime);
                yield return null;
            }
            else
            {
                backgroundDepthMask.SetActive(true);

                LeanTween.color(backgroundFader, Color.clear, fadeTime);

                // Deactivates the fader only after its fade-out tween has had time to finish.
                yield return new WaitForSeconds(fadeTime);

                backgroundFader.SetActive(false);
            }
        }

        Coroutine starAnimCoroutine = null;
        public void StartAnimation()
        {
            starAnimCoroutine = StartCoroutine(wStartAnimation());
        }

        /// <summary>
        /// Scrolls every Road* material's y offset each frame until cameraAnimator's layer 0
        /// reaches "goNextWave"; the speed is texture scale y / 16 per second, so scale 4 gives
        /// 0.25 per second.
        /// </summary>
        IEnumerator wStartAnimation()
        {
            while (backgroundRoot.childCount == 0)
            {
                yield return null;
            }

            var background     = backgroundRoot.GetChild(0);
            var roadMaterials = new List<Material>();

            foreach (var mesh in background.GetComponentsInChildren<MeshRenderer>())
            {
                if (mesh.name.StartsWith("Road"))
                {
                    roadMaterials.Add(mesh.material);
                }
            }

            while (!cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("goNextWave"))
            {
                foreach (var material in roadMaterials)
                {
                    var tex               = material.GetTextureOffset("_MainTex");
                    var textureScale      = material.GetTextureScale("_MainTex").y / 8;
                    var offsetTextureGood = new Vector2(tex.x, tex.y - textureScale * Time.deltaTime / 2f);
                    material.SetTextureOffset("_MainTex", offsetTextureGood);
                }

                yield return null;
            }
        }

        public void StopStartAnima()
        {
            // Stops the intro road scroll started from Awake.
            StopCoroutine(starAnimCoroutine);
        }

        public const float NEXT_WAVE_ANIMATION_DURATION = 1.25f;
        public void NextWaveAnimation(float duration = NEXT_WAVE_ANIMATION_DURATION)
        {
            StartCoroutine(wNextWaveAnimation(duration));
        }

        /// <summary>
        /// Fires "next_wave" and scrolls the road materials for the given duration. Duration
        /// cancels out of the rate, which stays at 0.04 × scale y per second; the total is 0.04 ×
        /// scale y × duration, e.g. 0.05 for scale 1 at the default 1.25 s.
        /// </summary>
        private IEnumerator wNextWaveAnimation(float duration)
        {
            cameraAnimator.enabled = true;
            cameraAnimator.SetTrigger("next_wave");

            //get road material to scroll
            List<Material> roadMaterials = new List<Material>();

            if (backgroundRoot.childCount > 0)
            {
                var background = backgroundRoot.GetChild(0);

                foreach (var mesh in background.GetComponentsInChildren<MeshRenderer>())
                {
                    if (mesh.name.StartsWith("Road"))
                    {
                        roadMaterials.Add(mesh.material);
                    }
                }
            }

            //scroll road materials down for the given duration
            const float speedFactor = 0.5f;
            float timer = 0f;
            while (timer <= duration)
            {
                foreach (var material in roadMaterials)
                {
                    var tex = material.GetTextureOffset("_MainTex");
                    var textureScale = material.GetTextureScale("_MainTex").y / 10 * (duration / NEXT_WAVE_ANIMATION_DURATION);
                    var offsetTextureGood = new Vector2(tex.x, tex.y - speedFactor * textureScale * Time.deltaTime / duration);
                    material.SetTextureOffset("_MainTex", offsetTextureGood);
                }

                timer += Time.deltaTime;
                yield return null;
            }

            yield break;
        }

        public void EndGameAnimation()
        {
            endGame = true;
            // Tweens lookAt to local x rotation 335 over 1 second; the endGame flag set just
            // before keeps LateUpdate from undoing it.
            LeanTween.rotateLocal(lookAt.gameObject, new Vector3(335, 0, 0), 1).setEase(LeanTweenType.easeInSine);
        }

        #region helper method
        public float GetZoomFactor()
        {
            // Example: local z -20 gives 2, and -10 gives 1.
            if (cameraRoadAnimator.transform.localPosition.z <= -15)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
        #endregion
    }
}
