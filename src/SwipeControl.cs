/*
 * Runs the swipe mini-game: each round points an arrow in a random direction, and the player drags
 * along it while a circle and the arrow light follow progress from 0 to 1. Next sets up a round
 * and wires the DragHandler callbacks, and CalcPercent turns pointer movement into progress along
 * the arrow. EndDrag either snaps back or completes, and on completion Finish hides the arrow and
 * calls onFinish. Play starts the rounds and Stop aborts the running updates.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Battle;

public class SwipeControl : MonoBehaviour {
	public Image arrowLight;
	public GameObject arrow;
	public GameObject startObj;
	public GameObject endObj;
	public GameObject circle;
	public DragHandler dragHandler;
	Vector3 startPosition;
	Vector3 endPosition;
	Vector3 downPosition;
	float percent;
	Run updateCircle;
	Run r;
	int angle;
	bool auto;
	bool playing;
	public Action onFinish;

	void OnDisable () {
		if (updateCircle != null) {
			updateCircle.Abort ();
		}
	}

	public void Active () {
		ShowArrow (false);
	}

	[ContextMenu ("Play")]
	public void Play () {
		this.playing = true;
		this.angle = 0;
		Next ();
	}

	[ContextMenu ("Stop")]
	public void Stop () {
		this.playing = false;
		if (updateCircle != null) {
			updateCircle.Abort ();
		}
		if (r != null) {
			r.Abort ();
		}
	}

	public void EndDrag (Action onsuccess, bool forceSuccess = false) {
		float from = this.percent;
		// Releasing past 40% completes the swipe; otherwise progress lerps back to 0 over 0.075 s.
		// forceSuccess always completes.
		var to = this.percent > .4f ? 1 : 0;
		if (forceSuccess) {
			to = 1;
		}
		if (to >= 1) {
			// On success the handlers are cleared, so drag input stops counting until Next wires
			// them again.
			this.dragHandler.onDown = null;
			this.dragHandler.onDrag = null;
			this.dragHandler.onEnd = null;
			this.dragHandler.onUp = null;
		}
		bool callSuccess = false;
		r = Run.Lerp (.075f, (float t) => {
			this.percent = Mathf.Lerp (from, to, t);
			if (this.percent >= 1) {
				if (r != null) {
					r.Abort ();
				}
				// onsuccess runs only once, the first time percent reaches 1.
				if (!callSuccess) {
					callSuccess = true;
					ActionUtils.Exec (onsuccess);
				}
			}
		});
	}

	void Finish () {
		this.ShowArrow (false);
		ActionUtils.Exec (onFinish);
	}

	public void Next () {
		if (!this.playing) {
			return;
		}
		this.percent = 0f;
		ShowArrow (true);
		this.LightAlpha (0);
		if (this.angle == 0) {
			this.angle = UnityEngine.Random.Range (0, 360);
		} else {
			// Later rounds turn by 45 to 314 degrees, so consecutive arrows never point the same
			// way.
			this.angle = (this.angle + UnityEngine.Random.Range (45, 315)) % 360;
		}
		this.arrow.transform.localEulerAngles = new Vector3 (0, 0, this.angle);
		// Endpoints are captured in screen space after the arrow is rotated, matching the pointer
		// positions passed to CalcPercent.
		this.startPosition = this.ScreenPosition (this.startObj);
		this.endPosition = this.ScreenPosition (this.endObj);
		dragHandler.onDown = (data) => {
			this.OnDown (data.position);
		};
		dragHandler.onDrag = (data) => {
			this.OnDrag (data.position);
		};

		dragHandler.onUp = (data) => {
			this.OnEnd ();
		};
		if (this.updateCircle != null) {
			this.updateCircle.Abort ();
		}
		this.updateCircle = Run.EachFrame (this.UpdateCircle);
		this.UpdateCircle ();
	}
	void OnDown (Vector3 position) {
		if (auto || !playing) {
			return;
		}
		this.downPosition = position;
		this.downPosition.z = 0;
		CalcPercent (position);
	}
	void OnDrag (Vector3 position) {
		if (auto || !playing) {
			return;
		}
		CalcPercent (position);
	}
	void OnEnd () {
		if (auto || !playing) {
			return;
		}
		EndDrag (()=>{
			Finish();
		});
	}
	void UpdateCircle () {
		this.circle.transform.position = Vector3.Lerp (startObj.transform.position, endObj.transform.position, this.percent);
		LightAlpha (this.percent);
	}

	void CalcPercent (Vector3 position) {
		var startendDelta = this.endPosition - this.startPosition;
		var downDelta = position - this.downPosition;
		var projection = Vector3.Project (downDelta, startendDelta);
		// Only movement along the arrow counts: dragging 60 px along a 200 px arrow gives 0.3, and
		// dragging backwards gives 0.
		if (Vector3.Dot (startendDelta, projection) > 0) {
			this.percent = Mathf.Clamp01 (projection.magnitude / startendDelta.magnitude);
		} else {
			this.percent = 0;
		}
	}

	Vector3 ScreenPosition (GameObject obj) {
		var position = BaseRealScene.Instance.CameraUI.WorldToScreenPoint (obj.transform.position);
		position.z = 0;
		return position;
	}

	void LightAlpha (float a) {
		var c = this.arrowLight.color;
		c.a = a;
		this.arrowLight.color = c;
	}
	public void SetAuto (bool auto) {
		this.auto = auto;
	}

	void ShowArrow (bool show) {
		// Hides by moving the arrow 10000 units along x.
		this.arrow.transform.localPosition = new Vector3 (show ? 0 : 10000, 0, 0);
	}
}
