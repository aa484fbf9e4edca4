/*
 * Drives the input mini-game played during a special skill: a tap button, a randomly placed dot to
 * tap, or a swipe handled by SwipeControl. Active resets the UI and prepares the chosen mode, Play
 * enables input and the raycaster, and Stop disables them. Each accepted action goes through Next,
 * which fires OnNext, plays a sound and advances the mode. While IsAuto is set, the player input
 * handlers return early and AutoAction performs the same steps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Battle {
	public class SpecialSkillAction : MonoBehaviour {
		/// <summary>
		/// Maximum distance, in local units, of the random dot from the center.
		/// </summary>
		private const float R = 100;
		public GameObject tap;
		public GameObject tapExactly;
		public GameObject swipeExactly;
		public SwipeControl swipeControl;
		public Transform dot;
		private Vector3 hidePos = new Vector3 (10000, 0, 0);
		private SpecialActionEnum actionType;
		private bool playing = false;
		public Action OnNext;
		public GameObject redBtn;
		public GameObject blueBtn;
		public GameObject tapNormalRed;
		public GameObject tapDownRed;
		public GameObject tapNormalBlue;
		public GameObject tapDownBlue;
		private Camera cameraUI;
		public AttachSound nextSound;
		private bool isEnemy;
		public GraphicRaycaster raycaster;
		private bool auto = false;
		private bool isEffect;

		public bool IsAuto {
			get {
				return auto;
			}
			set {
				this.auto = value;
				// Only swipe mode forwards the auto flag, and only to the swipe control current at
				// the time it is set.
				if (actionType == SpecialActionEnum.SWIPE_EXACTLY) {
					this.swipeControl.SetAuto (auto);
				}
			}
		}

		public SpecialActionEnum ActionType {
			get {
				return this.actionType;
			}
		}

		void Start () {
			ResetUI ();
			this.cameraUI = Utils.GetCameraUI ();
			// The raycaster stays off until Play, so UI input is ignored before a round starts.
			raycaster.enabled = false;
		}

		void ResetUI () {
			HideDot ();
			Utils.ShowHideObject (this.tapNormalRed.transform, true);
			Utils.ShowHideObject (this.tapDownRed.transform, false);
			Utils.ShowHideObject (this.tapNormalBlue.transform, true);
			Utils.ShowHideObject (this.tapDownBlue.transform, false);
			this.EnableEventTrigger (this.redBtn, false);
			this.EnableEventTrigger (this.blueBtn, false);
			Utils.ActiveObject (tap, false);
			Utils.ActiveObject (tapExactly, false);
			Utils.ActiveObject (swipeExactly, false);
		}
		void EnableEventTrigger(GameObject button, bool enable) {
			var eventTrigger = button.GetComponent<EventTrigger> ();
			// Buttons without an EventTrigger are left unchanged.
			if (eventTrigger != null) {
				eventTrigger.enabled = enable;
			}
		}
		public void Active (SpecialActionEnum actionType, bool isEnemy) {
			ResetUI ();
			this.playing = false;
			this.actionType = actionType;
			this.isEnemy = isEnemy;
			switch (this.actionType) {
				case SpecialActionEnum.TAP:
					Utils.ActiveObject (this.redBtn, false);
					// In tap mode both buttons start hidden and not interactable; only the enemy's
					// blue or the player's red button is shown again, and Play makes them
					// interactable.
					this.redBtn.GetComponent<Button> ().interactable = false;
					Utils.ActiveObject (this.blueBtn, false);
					this.blueBtn.GetComponent<Button> ().interactable = false;
					Utils.ActiveObject (tap, true);

					if (isEnemy) {
						Utils.ActiveObject (this.blueBtn, true);
					} else {
						Utils.ActiveObject (this.redBtn, true);
					}
					break;
				case SpecialActionEnum.TAP_EXACTLY:
					Utils.ActiveObject (tapExactly, true);
					break;
				case SpecialActionEnum.SWIPE_EXACTLY:
					Utils.ActiveObject (swipeExactly, true);
					this.swipeControl.Active ();
					// Swipe completions are routed through UserAction, so they respect auto mode
					// and the playing flag.
					this.swipeControl.onFinish = this.UserAction;
					break;
			}
		}
		public void Play () {
			this.playing = true;
			this.isEffect= false;
			switch (this.actionType) {
				case SpecialActionEnum.TAP:
					this.redBtn.GetComponent<Button> ().interactable = true;
					this.blueBtn.GetComponent<Button> ().interactable = true;
					EnableEventTrigger (this.redBtn, true);
					EnableEventTrigger (this.blueBtn, true);
					break;
				case SpecialActionEnum.TAP_EXACTLY:
					ShowDot ();
					break;
				case SpecialActionEnum.SWIPE_EXACTLY:
					this.swipeControl.Play ();
					break;
			}
			this.raycaster.enabled = true;
		}

		public void Stop () {
			this.playing = false;
				if (this.actionType == SpecialActionEnum.SWIPE_EXACTLY) {
					this.swipeControl.Stop ();
				}
				this.raycaster.enabled = false;
		}

		void HideDot () {
			this.dot.localPosition = this.hidePos;
		}

		void ShowDot () {
			// Places the dot at a random distance up to R from the center, in a random direction.
			var radius = UnityEngine.Random.Range (0, R);
			var angle = UnityEngine.Random.Range (0f, 360f);
			var pos = new Vector3 (Mathf.Cos (angle) * radius, Mathf.Sin (angle) * radius, 0);
			this.dot.localPosition = pos;
		}

		public void OnTapUpRed () {
			// Ignored in auto mode, where AutoAction drives the button visuals instead.
			if (IsAuto) {
				return;
			}

			UpRed ();
		}

		void UpRed () {
			Utils.ShowHideObject (this.tapNormalRed.transform, true);
			Utils.ShowHideObject (this.tapDownRed.transform, false);
		}

		public void OnTapDownRed () {
			if (IsAuto) {
				return;
			}
			DownRed ();
		}

		void DownRed () {
			Utils.ShowHideObject (this.tapNormalRed.transform, false);
			Utils.ShowHideObject (this.tapDownRed.transform, true);
		}

		public void OnTapUpBlue () {
			if (IsAuto) {
				return;
			}
			UpBlue ();
		}

		void UpBlue () {
			Utils.ShowHideObject (this.tapNormalBlue.transform, true);
			Utils.ShowHideObject (this.tapDownBlue.transform, false);
		}

		public void OnTapDownBlue () {
			if (IsAuto) {
				return;
			}
			DownBlue ();
		}

		void DownBlue () {
			Utils.ShowHideObject (this.tapNormalBlue.transform, false);
			Utils.ShowHideObject (this.tapDownBlue.transform, true);
		}

		public void UserAction () {
			// Player actions are dropped in auto mode so they cannot double up with AutoAction.
			if (IsAuto) {
				return;
			}
			this.Next ();
		}

		void Next () {
			// Actions before Play or after Stop are ignored.
			if (!this.playing) {
				return;
			}
			ActionUtils.Exec (this.OnNext);

			this.nextSound.Play ();
			switch (this.actionType) {
				case SpecialActionEnum.TAP_EXACTLY:
					// After each hit the dot moves to a new random spot.
					ShowDot ();
					break;
				case SpecialActionEnum.SWIPE_EXACTLY:
					// The next swipe arrow is set up 0.03 s after the sound.
					Run.After (.03f, () => {
						this.swipeControl.Next ();
					});
					break;
			}
		}

		public void AutoAction () {
			switch (this.actionType) {
				case SpecialActionEnum.TAP:
					if (isEnemy) {
						// Presses the side's button, releases it 0.2 s later, and counts the tap
						// at once.
						DownBlue ();
					} else {
						DownRed ();
					}
					RunUtils.AddTo (Run.After (.2f, () => {
						if (isEnemy) {
							UpBlue ();
						} else {
							UpRed ();
						}
					}));
					Next ();
					break;
				case SpecialActionEnum.TAP_EXACTLY:
					Next ();
					break;
				case SpecialActionEnum.SWIPE_EXACTLY:
					// Forces the swipe to complete and calls Next once the circle reaches the end.
					this.swipeControl.EndDrag (() => {
						Next ();
					}, true);
					break;
			}
		}
	}
}
