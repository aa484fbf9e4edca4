/*
 * Collects static helpers that the battle screens call directly, most of them tolerant of null or
 * destroyed Unity objects. Visibility calls funnel into ActiveObject and prefab creation into
 * AddChild, which the AddAsync overloads extend one transform value at a time. Delayed work goes
 * into coroutines started on Loom.Current or into Run.After. The remaining helpers are stateless
 * conversions of angles, colours, ids, bytes and screen positions, plus bool flags kept in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// Small helpers of the battle screens: showing/hiding objects, adding prefab children, tweens, delayed
    /// calls on the frame loop, screen-space conversion and a few value helpers.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>A position far outside every view, used to park objects without deactivating them.</summary>
        public static readonly Vector3 farPosition = new Vector3(100000f, 100000f, 0f);

        public static void ActiveObject(this GameObject obj, bool active)
        {
            // Calls SetActive only when the state differs, so repeated calls do nothing. Unity's
            // null check also treats destroyed objects as null.
            if (obj != null && obj.activeSelf != active)
            {
                obj.SetActive(active);
            }
        }

        public static void ActiveObject(Component component, bool active)
        {
            if (component != null)
            {
                ActiveObject(component.gameObject, active);
            }
        }

        public static void ActiveObjects(IEnumerable<GameObject> objects, bool active)
        {
            // A null collection is ignored, and null entries are skipped by ActiveObject.
            if (objects == null)
            {
                return;
            }
            foreach (GameObject obj in objects)
            {
                ActiveObject(obj, active);
            }
        }

        public static void ShowHideObject(Transform target, bool show)
        {
            if (target != null)
            {
                ActiveObject(target.gameObject, show);
            }
        }

        public static void ShowObject(Transform target)
        {
            ShowHideObject(target, true);
        }

        public static void HideObject(Transform target)
        {
            ShowHideObject(target, false);
        }

        /// <summary>Shows the effect and hides it again after the given seconds.</summary>
        public static void ActiveEffect(GameObject effect, float duration)
        {
            if (effect == null)
            {
                return;
            }
            // Turning the effect off and on restarts it even when it is already active. The
            // callback re-checks for null because the effect may be destroyed before the delay
            // ends.
            effect.SetActive(false);
            effect.SetActive(true);
            Run.After(duration, () =>
            {
                if (effect != null)
                {
                    effect.SetActive(false);
                }
            });
        }

        public static void TryDestroy(this GameObject obj)
        {
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj);
            }
        }

        /// <summary>An empty child object (with a RectTransform) at the parent's origin.</summary>
        public static GameObject CreateObject(Transform parent)
        {
            // The RectTransform component lets the object sit inside UI layouts. SetParent with
            // false keeps local values, which are then reset to the origin and unit scale.
            GameObject obj = new GameObject("Object", typeof(RectTransform));
            if (parent != null)
            {
                obj.transform.SetParent(parent, false);
            }
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            return obj;
        }

        public static GameObject CreateObject(GameObject parent)
        {
            return CreateObject(parent != null ? parent.transform : null);
        }

        public static GameObject LoadPrefab(string path)
        {
            return Resources.Load<GameObject>(path);
        }

        public static void LoadAsync(string path, Action<GameObject> onLoaded)
        {
            // Loads synchronously with Resources.Load and calls onLoaded within this same call.
            // When the prefab is missing, the error is reported and onLoaded still receives null.
            GameObject prefab = LoadPrefab(path);
            if (prefab == null)
            {
                Run.ShowMsgError("Battle", "Prefab not found: " + path);
            }
            if (onLoaded != null)
            {
                onLoaded(prefab);
            }
        }

        /// <summary>Instantiates the prefab at path under the parent (local position zero, scale one).</summary>
        public static GameObject AddChild(string path, Transform parent)
        {
            // Returns null after reporting the path when Resources.Load finds nothing, so callers
            // must check the result.
            GameObject prefab = LoadPrefab(path);
            if (prefab == null)
            {
                Run.ShowMsgError("Battle", "Prefab not found: " + path);
                return null;
            }
            // The parent is set with worldPositionStays false, then position and scale are reset,
            // so the prefab's own root offset and scale are discarded.
            GameObject obj = UnityEngine.Object.Instantiate(prefab);
            if (parent != null)
            {
                obj.transform.SetParent(parent, false);
            }
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            return obj;
        }

        public static GameObject AddChild(string path, GameObject parent)
        {
            return AddChild(path, parent != null ? parent.transform : null);
        }

        public static GameObject AddAsync(string path, Transform parent, Vector3 localPosition)
        {
            // Each AddAsync overload builds on the previous one and sets one more transform value.
            // With a null result, none of them touch the transform.
            GameObject obj = AddChild(path, parent);
            if (obj != null)
            {
                obj.transform.localPosition = localPosition;
            }
            return obj;
        }

        public static GameObject AddAsync(string path, Transform parent, Vector3 localPosition, Vector3 localScale)
        {
            GameObject obj = AddAsync(path, parent, localPosition);
            if (obj != null)
            {
                obj.transform.localScale = localScale;
            }
            return obj;
        }

        public static GameObject AddAsync(string path, Transform parent, Vector3 localPosition, Vector3 localScale, Vector3 localEuler)
        {
            GameObject obj = AddAsync(path, parent, localPosition, localScale);
            if (obj != null)
            {
                obj.transform.localEulerAngles = localEuler;
            }
            return obj;
        }

        /// <summary>
        /// onAdded runs immediately, and only when the child was created.
        /// </summary>
        public static GameObject AddAsync(string path, Transform parent, Action<GameObject> onAdded)
        {
            GameObject obj = AddChild(path, parent);
            if (obj != null && onAdded != null)
            {
                onAdded(obj);
            }
            return obj;
        }

        public static LTDescr TweenPosition(GameObject target, Vector3 localPosition, float time, LeanTweenType ease = LeanTweenType.linear)
        {
            // Cancels every LeanTween on the target, not just earlier moves, so a running scale
            // tween stops too. TweenScale does not cancel anything.
            LeanTween.cancel(target);
            return LeanTween.moveLocal(target, localPosition, time).setEase(ease);
        }

        public static LTDescr TweenPosition(Transform target, Vector3 localPosition, float time, LeanTweenType ease = LeanTweenType.linear)
        {
            return TweenPosition(target.gameObject, localPosition, time, ease);
        }

        public static LTDescr TweenScale(GameObject target, Vector3 scale, float time, LeanTweenType ease = LeanTweenType.linear)
        {
            return LeanTween.scale(target, scale, time).setEase(ease);
        }

        /// <summary>Shakes the object around its position for the duration, after the delay.</summary>
        public static void ShakeObject(Transform target, float strength, float duration = 0.5f, float delayTime = 0f)
        {
            if (target != null)
            {
                Loom.Current.StartCoroutine(Shake(target, strength, duration, delayTime));
            }
        }

        /// <summary>
        /// The origin is read after the delay, so movement during the delay is kept as the resting
        /// point.
        /// </summary>
        private static IEnumerator Shake(Transform target, float strength, float duration, float delayTime)
        {
            if (delayTime > 0f)
            {
                yield return new WaitForSeconds(delayTime);
            }
            if (target == null)
            {
                yield break;
            }
            Vector3 origin = target.localPosition;
            System.Random random = new System.Random();
            float elapsed = 0f;
            while (elapsed < duration && target != null)
            {
                // Damping falls linearly from 1 to 0 over the duration. For example, with strength
                // 10 at half the duration, each axis is offset by up to 5.
                float damping = 1f - elapsed / duration;
                float x = (float)(random.NextDouble() * 2 - 1) * strength * damping;
                float y = (float)(random.NextDouble() * 2 - 1) * strength * damping;
                target.localPosition = origin + new Vector3(x, y, 0f);
                yield return null;
                elapsed += Time.deltaTime;
            }
            // Restores the origin at the end. A duration of 0 or less skips the loop and only does
            // this.
            if (target != null)
            {
                target.localPosition = origin;
            }
        }

        public static void ImageAlpha(Image image, float alpha)
        {
            if (image != null)
            {
                Color color = image.color;
                color.a = alpha;
                image.color = color;
            }
        }

        public static void AfterOneFrame(Action action)
        {
            AfterFrame(1, action);
        }

        /// <summary>Calls the action after the given number of frames.</summary>
        public static void AfterFrame(int frames, Action action)
        {
            Loom.Current.StartCoroutine(WaitFrames(frames, action));
        }

        /// <summary>
        /// StartCoroutine runs up to the first yield at once, so frames of 0 or less call the
        /// action inside AfterFrame itself.
        /// </summary>
        private static IEnumerator WaitFrames(int frames, Action action)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            if (action != null)
            {
                action();
            }
        }

        public static void DoAction(Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void DoAction<T>(Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        public static bool RoughlyEqual(int a, int b, int tolerance)
        {
            // For example, 10 and 12 count as equal with tolerance 2 but not with tolerance 1.
            return Math.Abs(a - b) <= tolerance;
        }

        /// <summary>Moves value toward target by speed per second (this frame's step).</summary>
        public static float ValueTo(float value, float target, float speed)
        {
            // Never passes the target. For example, value 0, target 10, speed 5 and a 0.1 second
            // frame give 0.5, and near the target it stops exactly at 10.
            return Mathf.MoveTowards(value, target, speed * Time.deltaTime);
        }

        /// <summary>Angle in degrees of the point seen from the origin.</summary>
        public static float PointToAngle(Vector2 point)
        {
            // The result lies in -180 to 180, counterclockwise from the positive x axis; for
            // example, (0, 1) gives 90.
            return Mathf.Atan2(point.y, point.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Rotation (z, degrees) that puts a roulette point (24 points of 15 degrees, clockwise)
        /// under the pointer, at the point's centre.
        /// </summary>
        public static float PointToAngle(int point)
        {
            // Point 0 gives -7.5 and point 2 gives -37.5. The sign is negative because a positive
            // z rotation turns counterclockwise.
            return -point * 15f - 7.5f;
        }

        public static Color HSVToRGB(float h, float s, float v, float alpha)
        {
            // Hue, saturation and value are in 0 to 1, as Unity's Color.HSVToRGB expects; only the
            // alpha is added.
            Color color = Color.HSVToRGB(h, s, v);
            color.a = alpha;
            return color;
        }

        public static int BytesToInt(byte[] bytes)
        {
            // Null or fewer than 4 bytes give 0. Otherwise the first four bytes are read in the
            // machine's byte order.
            if (bytes == null || bytes.Length < 4)
            {
                return 0;
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        public static bool IsValideId(string id)
        {
            // Rejects null, blank and "0" after trimming; for example, " 0 " is invalid while "12"
            // is valid.
            return !string.IsNullOrEmpty(id) && id.Trim().Length > 0 && id.Trim() != "0";
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            // Bools are kept as 1 or 0 ints, and any nonzero stored value reads as true.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            // Writes PlayerPrefs to disk on every call.
            PlayerPrefs.Save();
        }

        public static Camera GetCameraUI()
        {
            // Returns null when no BaseRealScene instance exists.
            return BaseRealScene.Instance != null ? BaseRealScene.Instance.CameraUI : null;
        }

        /// <summary>Canvas-local position (origin at the canvas centre) of a world point seen by the camera.</summary>
        public static Vector2 WorldToCanvas(Vector3 worldPosition, RectTransform canvasRect, Camera camera)
        {
            if (camera == null || canvasRect == null)
            {
                return Vector2.zero;
            }
            // Viewport coordinates run from 0 to 1; they are scaled by the canvas sizeDelta and
            // shifted by half of it. With a 1080 by 1920 canvas, viewport (0.5, 0.75) maps to (0,
            // 480).
            Vector3 viewport = camera.WorldToViewportPoint(worldPosition);
            Vector2 size = canvasRect.sizeDelta;
            return new Vector2(viewport.x * size.x - size.x * 0.5f, viewport.y * size.y - size.y * 0.5f);
        }

        /// <summary>A copy of the prefab under parent (or at the root), at its local origin.</summary>
        public static GameObject AddChild(GameObject prefab, Transform parent)
        {
            // Unlike the path overload, a null prefab returns null without reporting an error.
            if (prefab == null)
            {
                return null;
            }
            GameObject obj = UnityEngine.Object.Instantiate(prefab);
            if (parent != null)
            {
                obj.transform.SetParent(parent, false);
            }
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            return obj;
        }
    }
}
