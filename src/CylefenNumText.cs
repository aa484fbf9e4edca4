/*
 * Shows a string as a row of Image sprites, one per character, and grows or shrinks the image list
 * to match the string length. Setting Text maps digits to sprites 0–9 and seven symbols to sprites
 * 10–16. While updateSize is on, Update rescales the object and reapplies NumStr every frame, in
 * edit mode too. OnDestroy drops the sprite references and empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

[ExecuteInEditMode]
public class CylefenNumText : MonoBehaviour
{
	private string text;
	public Color color = Color.white;
	public List<Image> listNum;
	public List<Sprite> NumSprite;
	public string NumStr = "0";
	public int DefaultSize = 32;
	public int SizeText = 38;
	public bool updateSize = false;
	public string Text
	{
		set
		{
			this.text = value;

			if (text.Length == 0)
			{	//0枚の時は表示を消す
				for (int k = 0; k < listNum.Count; k++)
				{
					if (listNum[k].gameObject != null)
					{
						listNum[k].gameObject.SetActive(false);
					}

				}
			}
			else
			{
				// The loop covers the longer of the text and the list, so images past the text
				// length get removed: text "12" with 4 images removes two.
				int loopLength = this.text.Length > listNum.Count ? this.text.Length : listNum.Count;

				// i only advances when a character is shown. On removal the list shrinks in place,
				// so the same i then points at the next image, and loopLength drops to match.
				for (int i = 0; i < loopLength;)
				{
					//機能しているもの
					if (i < this.text.Length)
					{
						//元々リストの数が揃ってないなら付け足す
						if (listNum.Count <= i)
						{
							// New images clone the first one, so listNum must already hold at
							// least one image before a longer text is set.
							Image meter = (Image)Instantiate(listNum[0]);

							if (this.color != Color.white)
								meter.color = this.color;

							//子にする
							listNum.Add(meter);
							meter.transform.SetParent(this.transform);
							var old = meter.transform.localPosition;
							meter.transform.localPosition = new Vector3(old.x, old.y, 0);
							meter.transform.localEulerAngles = new Vector3(0, 0, 0);
							meter.transform.localScale = new Vector3(1, 1, 1);
						}

						if (listNum[i].gameObject != null)
						{
							listNum[i].gameObject.SetActive(true);
						}

						if (this.text.Substring(i, 1) == ",")
						{
							listNum[i].sprite = NumSprite[10];
						}
						else if (this.text.Substring(i, 1) == ".")
						{
							listNum[i].sprite = NumSprite[11];
						}
						else if (this.text.Substring(i, 1) == "+")
						{
							listNum[i].sprite = NumSprite[12];
						}
						else if (this.text.Substring(i, 1) == "!")
						{
							listNum[i].sprite = NumSprite[13];
						}
						else if (this.text.Substring(i, 1) == "D")
						{
							listNum[i].sprite = NumSprite[14];
						}
						else if (this.text.Substring(i, 1) == "L")
						{
							listNum[i].sprite = NumSprite[15];
						}
						else if (this.text.Substring(i, 1) == "N")
						{
							listNum[i].sprite = NumSprite[16];
						}
						else
						{
							int digit;
							// A character with no mapping and no digit value keeps whatever sprite
							// its image already had.
							if (int.TryParse(this.text.Substring(i, 1), out digit))
								listNum[i].sprite = NumSprite[digit];
						}
						i++;
					}
					//テキストの桁数以上の時
					else
					{
						//Objがまだ残ってたら消す.
						var digitObject = listNum[i].gameObject;
						listNum.RemoveAt(i);
						if (digitObject != null)
						{
							GameUtil.DestroyObj(digitObject);
						}
						//ループ再下調整
						loopLength--;
					}
				}
			}
		}

		get
		{
			return this.text;
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (updateSize)
		{
			transform.localScale = new Vector3(SizeText / (float)DefaultSize, SizeText / (float)DefaultSize, 1);
			Text = NumStr;
		}
	}

	void OnDestroy()
	{
		listNum.ForEach(l =>
		{
			if (l != null)
			{
				l.sprite = null;
			}
		});

		NumSprite.ForEach(s =>
		{
			s = null;
		});

		NumSprite.Clear();

		listNum.Clear();
	}
}
