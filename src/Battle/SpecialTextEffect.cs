/*
 * Pops up a damage percentage in one of three text styles chosen by value. The text scales in from
 * four times its size while fading in. After one second it fades and shrinks to half size, and it
 * is hidden half a second later.
 */
using UnityEngine;
using Battle;
using TMPro;

namespace Battle {
	public class SpecialTextEffect : MonoBehaviour {
		public TextMeshProUGUI text1;
		public TextMeshProUGUI text2;
		public TextMeshProUGUI text3;
		TextMeshProUGUI text;
		public RectTransform textRoot;

		// Use this for initialization
		void Start () {
			Utils.ActiveObject (this.textRoot.gameObject, false);
		}

		public void Active(int damage) {
			SpecialTextColor textColor = SpecialTextColor.Color1;
			// 120 and above uses text3, 110 to 119 uses text2, and anything lower uses text1; for
			// example, 115 shows "115%" in text2.
			if (damage >= 120) {
				textColor = SpecialTextColor.Color3;
			} else if (damage >= 110) {
				textColor = SpecialTextColor.Color2;
			}
			Utils.ActiveObject (this.textRoot.gameObject, true);
			this.SwitchText (textColor, damage);
			textRoot.localScale = Vector3.one * 4;
			// Alpha starts at 0 so the fade-in tween runs from there.
			this.TextAlpha (0);
			this.TweenAlpha (1, .5f);
			LeanTween.scale(textRoot, Vector3.one, .5f).setEase (LeanTweenType.easeOutBack);
			RunUtils.AddTo(Run.After (1, () => {
				this.TweenAlpha (0, .5f);
				LeanTween.scale(textRoot, Vector3.one/2, .5f).setEase (LeanTweenType.easeOutSine);
				RunUtils.AddTo(Run.After(.5f, () => {
					Utils.ActiveObject (this.textRoot.gameObject, false);
				}));
			}));
		}
		void TweenAlpha(float to, float time) {
			// Tweens from the current alpha of the selected text, so SwitchText must run first to
			// set it.
			var fromA = this.text.color.a;
			LeanTween.value (text.gameObject, fromA, to, time)
				.setEase (LeanTweenType.easeOutSine)
				.setOnUpdate (TextAlpha);
		}
		void SwitchText (SpecialTextColor textColor, int damage) {
			Utils.ActiveObject (this.text1.gameObject, false);
			Utils.ActiveObject (this.text2.gameObject, false);
			Utils.ActiveObject (this.text3.gameObject, false);
			switch (textColor) {
				case SpecialTextColor.Color1:
					this.text = this.text1;
					break;
				case SpecialTextColor.Color2:
					this.text = this.text2;
					break;
				case SpecialTextColor.Color3:
					this.text = this.text3;
					break;
			}
			Utils.ActiveObject (this.text.gameObject, true);
			this.text.text = damage + "%";			
		}
		void TextAlpha(float a) {
			var c = this.text.color;
			c.a = a;
			this.text.color = c;
		}
	}
}
