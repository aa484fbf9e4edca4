/*
 * Shows the battle turn-order strip. InitTurn hides the canvas and requests a thumbnail for each
 * character on the player's team into monsterIcon, recording each thumbnail id in imageId at the
 * same index. CheckTurn then walks the turn info and packs the living characters into consecutive
 * slots. Each slot's sprite is found by matching its ImageId against imageId, or is the Enemy
 * sprite. Slots whose turn code is in sortTurn are dimmed, the arrows between slots are shown, and
 * the strip is centred. InitTurn has to fill imageId first, or no player slot finds a sprite.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using UnityEngine;
using AppData;
using Battle;

public class DialogTurnBattleViewModel : ModuleContext {

	public Sprite Enemy;

	public Canvas canvas;

	public GameObject CharacterPos;
	public GameObject CharacterFadePos;
	public GameObject CurChar;

	private BattleControl battleControl;

	public List<GameObject> listLabel;
	public List<Image> listInfoCharacter = new List<Image>();
	public List<Image> listInfoCharacterFade = new List<Image>();
	public List<Image> listArrow = new List<Image>();
	public List<Image> monsterIcon = new List<Image> ();
	/// <summary>
	/// Parallel to monsterIcon: imageId[j] is the thumbnail id whose sprite loads into
	/// monsterIcon[j], and CheckTurn relies on that pairing.
	/// </summary>
	public List<string> imageId  = new List<string> ();
	
	public void InitTurn ()
	{

		canvas.enabled = false;
		battleControl = Ref.Battle ();
		List<Character> chars = battleControl.model.Characters(battleControl.Mine.team);
		for (int i = 0; i < chars.Count; i++) {
			SetImageIcon (chars[i],i);
		}

	}
		
	public void CheckTurn (InfoBattle newInfo)
	{
		InfoBattle info = newInfo;
		int isAlive = 0;
		int selectTurn = 0;
		int iCurIndex = 0;

		foreach (var label in listLabel) {
			label.SetActive (false);
		}

		foreach(var item in listInfoCharacterFade){
			item.color = new Color (1, 1, 1, 0);
		}

		for (int i = 0; i < info.infoChars.Count; i++) {
			var infoChar = info.infoChars [i];
			// The turn-marker label uses the same slot index as the portrait, and it is shown only
			// in multi mode for the player's own living characters.
			if (infoChar.isMine && infoChar.charCtr.CurrentHP > 0 && isAlive < listLabel.Count && info.isMultiMode)
				listLabel [isAlive].SetActive (true);
			// isAlive counts filled slots. Dead characters take no slot, and living ones beyond
			// the number of slots are skipped.
			if (infoChar.charCtr.CurrentHP > 0 && isAlive < listInfoCharacter.Count) {
				if (!infoChar.charCtr.isEnemy) {
					// If no stored id matches, the slot keeps whatever sprite it had before.
					for (int j = 0; j < imageId.Count; j++) {
						if (infoChar.ImageId == imageId [j]) {
							listInfoCharacter [isAlive].sprite = monsterIcon [j].sprite;
							listInfoCharacterFade [isAlive].sprite = monsterIcon [j].sprite;
							break;
						}
					}
				} else {
					listInfoCharacter [isAlive].sprite = Enemy;
					listInfoCharacterFade [isAlive].sprite = Enemy;
				}

				try
				{
					if(!infoChar.iCur && Ref.Battle() != null && Ref.Battle().model != null &&  Ref.Battle().model.sortTurn != null && Ref.Battle().model.sortTurn.Contains(infoChar.turnCode))
					{
						// Characters other than the current one whose turn code is already in
						// sortTurn get a dark translucent overlay.
						listInfoCharacterFade[isAlive].color = new Color(0, 0, 0, 0.59f);
					}
				}
				catch(Exception)
				{
					//Do not handle.
				}

				if (infoChar.iCur) {
					iCurIndex = isAlive;
				}
				isAlive++;
			}
		}

		// Arrows sit between slots, so n slots show n-1 arrows. With no living characters this is
		// -1 and every arrow is hidden.
		selectTurn = isAlive - 1;

		for (int i = 0; i < listArrow.Count; i++) {
			if (i < selectTurn) {
				listArrow [i].color = new Color (1, 1, 1, 1);
			} else {
				listArrow [i].color = new Color (1, 1, 1, 0);
			}
		}

		for (int i = 0; i < listInfoCharacter.Count; i++) {
			if (i < isAlive) {
				listInfoCharacter [i].color = new Color (1, 1, 1, 1);
			} else {
				listInfoCharacter [i].color = new Color (1, 1, 1, 0);
			}
		}

		// Integer division centres the strip. With 3 slots, (7-3)/2=2 gives x=180. With 4 slots,
		// (7-4)/2=1 gives 90+45=135, the extra half step for an even count.
		if (isAlive % 2 == 0) {
			CharacterPos.transform.localPosition = new Vector3 ((((7 - isAlive) / 2) * 90) + 45, 0, 0);
		} else {
			CharacterPos.transform.localPosition = new Vector3 (((7 - isAlive) / 2) * 90, 0, 0);
		}
		CharacterFadePos.transform.localPosition = CharacterPos.transform.localPosition;
		// iCurIndex stays 0 when no entry has iCur set, so the marker then sits on the first slot.
		CurChar.transform.position = listInfoCharacter [iCurIndex].transform.position;
	}


    public void Show(bool show)
    {
        // Hiding moves the panel to 3000,3000 as well as disabling the canvas.
        Vector2 v = show ? new Vector2(0,0) : new Vector2(3000, 3000);
        GetComponent<RectTransform>().localPosition = v;
        canvas.enabled = show;
    }

	public void SetImageIcon (Character character, int monsterIndex) {
		if (monsterIndex < monsterIcon.Count) {
			TextureManager.Instance.LoadResourceToSprite (character.userMonster.ThumbnailImageId, (sprite) => {
				// The bound is checked again inside the callback, since monsterIcon could change
				// before the sprite is delivered.
				if (monsterIndex < monsterIcon.Count) {
					OnSpriteLoaded (monsterIcon [monsterIndex], sprite);
				}
			});
			// The id is added at request time, not on load, so imageId keeps its index pairing
			// with monsterIcon.
			imageId.Add (character.userMonster.ThumbnailImageId);
		}
	}

	public void OnSpriteLoaded (Image Target, Sprite sprite) {
		var originalColor = Target.color;
		Target.color = Color.white;
		Target.sprite = sprite;
		LeanTween.value (gameObject, new Color (originalColor.r, originalColor.g, originalColor.b, 0), originalColor, 0.01f);
	}
}
