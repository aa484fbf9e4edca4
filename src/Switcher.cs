/*
 * Moves an object between two saved local poses, right and left, and toggles listed objects to
 * match the chosen side. SaveRight records this object's current pose, and SaveLeft copies the
 * pose of leftTemp. The static DoSwitch applies position, scale or both as flagged.
 */
using UnityEngine;

[BasicView]
public class Switcher : BetterBehaviour {
    public SimpleTransform right;
    public SimpleTransform left;
    public bool isPosition = true;
    public bool isScale = true;
	public OnOff[] onOffList;

	public void DoSwitch (bool iright) {
		Switcher.DoSwitch (this.transform, iright ? this.right : this.left, this.isPosition, this.isScale);
		if (this.onOffList != null && this.onOffList.Length > 0) {
			for (int i = 0; i < onOffList.Length; i++) {
				// Each listed object is active only when its isRight flag matches the side being
				// switched to.
				var show = onOffList[i].isRight == iright;
				Battle.Utils.ActiveObject (onOffList[i].go, show);
			}
		}
	}

	[Show]
	public void SaveRight () {
		this.right = Switcher.Convert (this.transform);
	}

    public Transform leftTemp;

	[Show]
	public void SaveLeft () {
		this.left = Switcher.Convert (leftTemp);
	}

	[Show]
	public void SwitchLeft () {
		this.DoSwitch (false);
	}

	[Show]
	public void SwitchRight () {
		this.DoSwitch (true);
	}

    [System.Serializable]
    public class SimpleTransform {
        public Vector3 position;
        public Vector3 scale;
    }

	[System.Serializable]
	public class OnOff {
		public GameObject go;
		public bool isRight;
	}

    public static SimpleTransform Convert(Transform transform) {
        return new SimpleTransform { position = transform.localPosition, scale = transform.localScale };
    }

    /// <summary>
    /// simple must be non-null whenever either flag is set.
    /// </summary>
    public static void DoSwitch(Transform transform, SimpleTransform simple, bool isPosition = true, bool isScale = true) {
        if (isPosition)
            transform.localPosition = simple.position;
        if (isScale)
            transform.localScale = simple.scale;
    }
}
