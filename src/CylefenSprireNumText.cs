/*
 * Renders a string as a row of SpriteRenderers, one per character, taking each sprite from
 * NumSprite. Indexes 0 to 9 are digits and 10 to 16 are ',', '.', '+', '!', 'D', 'L' and 'N'.
 * Setting Text clones listNum[0] to add entries or destroys extra ones, so the list length follows
 * the text length. With updateSize on, Update rescales the object and reassigns NumStr every
 * frame, in edit mode as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CylefenSprireNumText : MonoBehaviour
{
	string text;
	public System.Collections.Generic.List
	   <SpriteRenderer> listNum;
	 public System.Collections.Generic.List
	   <Sprite> NumSprite;
	 public bool updateSize = false;
	public Color color = Color.white;
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
			// Empty text only hides the entries and keeps them, whereas shorter text destroys the
			// extra ones.
			if (text.Length == 0)
			{
				for (int j = 0; j < listNum.Count; j++)
				{ 
                    if (listNum[j].gameObject != null)
						listNum[j].gameObject.SetActive(false);
				}
				return;
			}

			// The loop bound is the larger of the two lengths. i advances only on the text branch,
			// while the removal branch removes at i and shrinks listSize. For "12" with 4 entries,
			// it sets two sprites and then removes the old entries 2 and 3.
			int listSize = text.Length > listNum.Count ? text.Length : listNum.Count;
			int i = 0;
			while (i < listSize)
			{
				if (i < text.Length)
				{ 
					if (listNum.Count <= i)
					{
						// New entries are cloned from listNum[0], so the list needs at least one
						// entry. They get z -2, no rotation and scale 100, and they are tinted
						// only when color is not white.
						var newDigit = GameObject.Instantiate
							(listNum[0]);
						if (color != Color.white)
						{
							newDigit.color = color;
						}
						listNum.Add(newDigit);
						newDigit.transform.SetParent(transform);
						Vector3 tempPos = newDigit.transform.localPosition;
						newDigit.transform.localPosition = new Vector3(tempPos.x, tempPos.y, -2);
						newDigit.transform.localEulerAngles = new Vector3(0, 0, 0);
						newDigit.transform.localScale = new Vector3(100, 100, 100);
					}
					if (listNum[i].gameObject != null)
						listNum[i].gameObject.SetActive(true);
					if (text.Substring(i, 1) == ",")// 10 means comma
					{
						listNum[i].sprite = NumSprite[10];

					}
					else if (text.Substring(i, 1) == ".")// 11 means dot
					{
						listNum[i].sprite = NumSprite[11];
					} 
					else if (text.Substring(i, 1) == "+")// 12 means plus
					{
						listNum[i].sprite = NumSprite[12];
					}
					else if (text.Substring(i, 1) == "!")// 13 means exclamation mark
					{
						listNum[i].sprite = NumSprite[13];
					}
					else if (text.Substring(i, 1) == "D")// 14 means D
					{
						listNum[i].sprite = NumSprite[14];
					}
					else if (text.Substring(i, 1) == "L")// 15 means L
					{
						listNum[i].sprite = NumSprite[15];
					}
					else if (text.Substring(i, 1) == "N")// 16 means N
					{
						listNum[i].sprite = NumSprite[16];
					}
					else
					{
						int digit;
						// A character that is neither listed above nor a digit leaves that entry
						// showing its previous sprite.
						if (Int32.TryParse(text.Substring(i, 1), out digit))
						{
							listNum[i].sprite = NumSprite[digit];
						}
					}
					i++;
				}
				else
				{
					var digitObject = listNum[i].gameObject;
					listNum.RemoveAt(i);
					if (digitObject != null)
						GameUtil.DestroyObj(digitObject, false);
					listSize--;
				}
				
			}
		}
	}

	void Start()
	{
	}
    public int DefaultSize = 32;
    public int SizeText = 380;
	public string NumStr = "0";
    // Update is called once per frame
    void Update()
	{ 
        if (updateSize)
        {
            // Scale is SizeText / DefaultSize on x and y, so 380 / 32 gives 11.875.
            transform.localScale = new Vector3(SizeText / (float)DefaultSize, SizeText / (float)DefaultSize, 1);
            Text = NumStr; 
        }
	}

	/// <summary>
	/// Drops the sprite reference on every remaining renderer, then empties both lists.
	/// </summary>
	void OnDestroy()
	{
		listNum.ForEach (l => 
		{
			if (l!=null){
				l.sprite=null;
			}
		});
		NumSprite.ForEach (s =>
		{
			s = null;
		});
		NumSprite.Clear ();
		listNum.Clear();
	}
}
