/*
 * Drives one pooled roulette slot. RouletteItemData holds the serialized per-type sprites, text
 * effect, sound and colour. InitData copies one into a RouletteItemCtr along with its result, Show
 * places and styles it on the wheel, SelectEffect plays the pick animation, and Hide deactivates
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// textIcon is a property, so Unity does not serialize it with the other fields; it stays null
    /// unless code sets it.
    /// </summary>
    [Serializable]
    public class RouletteItemData
    {
        public ItemTypeEnum itemType;
        public GameObject textEffect;

        public Image textIcon { get; set; }

        public Sprite spriteNormal;
        public Sprite spriteLight;

        public AttachSound sound;
        public Color color;
    }

	public class RouletteItemCtr : MonoPool
	{
		public ItemTypeEnum itemType;
		public GameObject textEffect;
		private Image textIcon;

		public NcAttachPrefab effect;
		public GameObject item;
        public GameObject iconRoot;
		public Animator itemAnimator;
		[HideInInspector]
		public Image itemNormal;
		[HideInInspector]
		public Image itemLight;
		public Transform positionRoot;
		public Transform position;

		private RouletteItemData data;

		public GameObject starEffect;

		public Animator lightEffect;

		public AttachPrefab effectFlare;

		public Image bar;

		public RouletteItemResult itemResult;

		private void Start()
		{
			Utils.ActiveObject(textEffect, false);
		}

		/// <summary>
		/// Must run before Show, which reads itemResult and data without null checks.
		/// </summary>
		public void InitData(RouletteItemResult item, RouletteItemData data)
		{
			this.itemResult = item;
			this.data = data;
			this.itemType = data.itemType;
			this.textEffect = data.textEffect;
			this.textIcon = data.textIcon;
			this.itemNormal.sprite = data.spriteNormal;
			this.itemLight.sprite = data.spriteLight;
		}

		/// <summary>
		/// The text effect rises from y 0 to 50 over 1 s starting at 0.2 s and hides at 1.2 s. At
		/// 1.5 s the item and light animations hide and the bar is turned off.
		/// </summary>
		[ContextMenu("Select")]
		public void SelectEffect()
		{
			if (textEffect != null)
			{
				Utils.ActiveObject(textEffect, true);
				var localPosition = textEffect.transform.localPosition;
				localPosition.y = 0;
				textEffect.transform.localPosition = localPosition;

				RunUtils.AddTo(Run.After(0.2f, () => {
					localPosition.y = 50;
					Utils.TweenPosition(textEffect, localPosition, 1.0f, LeanTweenType.easeOutCirc);
				}));

				RunUtils.AddTo(Run.After(1.2f, () => {
					Utils.ActiveObject(textEffect, false);
				}));
			}

			itemAnimator.SetTrigger("select");
			lightEffect.SetTrigger("show");

			if (data.sound != null)
			{
				data.sound.Play();
			}

			RunUtils.AddTo(Run.After(1.5f, () => {
				itemAnimator.SetTrigger("hide");
				lightEffect.SetTrigger("hide");
				bar.gameObject.SetActiveIfNot(false);
			}));
		}

		public override void Show()
		{
			base.Show();
			Utils.ActiveObject(gameObject, true);

			var itemLevel = itemResult.ItemLevel;
			// Each roulette point spans 15°, and the extra -7.5 centres the item in its slot:
			// point 3 sits at -52.5°.
			positionRoot.localEulerAngles = new Vector3(0, 0, -itemResult.RoulettePointIdx * 15 - 7.5f);

			bar.gameObject.SetActiveIfNot(false);
			// In the matching battle mode, a wider item shows a bar in the data colour while
			// keeping the bar's own alpha. Its angle moves to -(idx + 2) × 15, so point 3 goes to
			// -75°.
			if (Ref.Battle().IsMode(true, true, false) && itemResult.ItemWidth > 1)
			{
                //幅2以上のルーレットアイテムは（水晶、残り2ターンの星（できたら）、神聖剣、おとりのメダル）なので
                bar.gameObject.SetActiveIfNot(true);
                var color = new Color(data.color.r, data.color.g, data.color.b, bar.color.a);
                bar.color = color;
                positionRoot.localEulerAngles = new Vector3(0, 0, -(itemResult.RoulettePointIdx + 2) * 15);
            }

            iconRoot.transform.position = position.position;

			itemAnimator.SetTrigger("show");

			// An item level above 1 uses the light sprite for both images and for the text icon.
			var sprite = data.spriteNormal;
			if (itemLevel > 1)
			{
				sprite = data.spriteLight;
			}

			itemNormal.sprite = sprite;
			itemLight.sprite = sprite;

			if (textIcon != null)
			{
				textIcon.sprite = sprite;
			}

			if (data.itemType == ItemTypeEnum.INVINCIBLE_STAR)
			{
				Utils.ActiveObject(starEffect, true);
			}

			var battle = Ref.Battle();
			// On the opponent's turn, two item types shift their text effect to the left.
			if (battle.model.curTurn.info.team == battle.OpTeam())
			{
				switch (itemType)
				{
					case ItemTypeEnum.SURPRISED_STATUS:
						textEffect.transform.localPosition = new Vector3(-70, 0, 0);
						break;
					case ItemTypeEnum.LITHOGRAPH:
						textEffect.transform.localPosition = new Vector3(-40, 0, 0);
						break;
				}
			}
		}

		public bool IsSelected(RouletteItemResult select)
		{
			// Matches on roulette point index only.
			return select.RoulettePointIdx == itemResult.RoulettePointIdx;
		}

		public override void Hide()
		{
			base.Hide();
			Utils.ActiveObject(gameObject, false);

			// data may still be null here if InitData has not run.
			if (data != null && data.itemType == ItemTypeEnum.INVINCIBLE_STAR)
			{
				Utils.ActiveObject(starEffect, false);
			}
		}

		public void EffectFlare()
		{
			effectFlare.Enabled();
		}
	}
}
