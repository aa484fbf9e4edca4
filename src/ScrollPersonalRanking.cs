/*
 * Runs the same horizontal paging scroller as the guild ranking, but over personal ranking rows,
 * and reports edge cells through ScrollPersonalRankingValueChange. Init sets the delegate once,
 * lays out the arrows and Parent offset, then either reloads the EnhancedScroller or shows the
 * NoItem placeholder. Arrow buttons and the settle check move the content RectTransform in whole
 * steps of sizeCell through LeanTween, clamped between 0 and the last full page. Contain and its
 * RectTransform are looked up lazily from Parent and cached.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;


public class ScrollPersonalRanking : MonoBehaviour, IEnhancedScrollerDelegate
{
	public SceneGuildTopViewModel SceneGuildTopViewModel;

	public List<PersonalRankingData> _data;

	public EnhancedScroller hScroller;		// Horizontal list
	public PersonalRankingView cellViewPrefab;

	// tweening types for each scroller
	public EnhancedScroller.TweenType hScrollerTweenType = EnhancedScroller.TweenType.immediate;
	public float hScrollerTweenTime = 0f;
	public float sizeCell = 200f;
	public float offSetX = 600f;

	public GameObject NoItem;
	public GameObject Scroll;
	private bool init = false;
	public Transform Parent;

	public void Init(List<PersonalRankingData> listPersonalRankingData)
	{
		if(init == false)
		{
			init = true;
			// Set once, so repeated Init calls only replace _data and refresh the view.
			hScroller.Delegate = this;
		}
		_data = listPersonalRankingData;
        // Runs before the reload so the arrows and offsets match the new count.
        CheckShowArrow();
		if(_data != null && _data.Count > 0)
		{
			NoItem.SetActive(false);
			Scroll.SetActive(true);
            hScroller.ReloadData();
        }
        else
		{
			NoItem.SetActive(true);
			Scroll.SetActive(false);
		}
	}

	public void ResetData()
	{
		// Clears the rows through the delegate count, but leaves the placeholder and scroll area
		// as they are.
		_data = new List<PersonalRankingData>();
        hScroller.ReloadData();
    }

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		PersonalRankingView cellView = scroller.GetCellView(cellViewPrefab) as PersonalRankingView;
		cellView.SetData(_data[dataIndex], dataIndex);
		// The first cell reports true and the last reports false. For a single row only true is
		// sent.
		if(dataIndex == 0 || dataIndex == _data.Count -1)
		{
			SceneGuildTopViewModel.ScrollPersonalRankingValueChange(dataIndex == 0);
		}
		return cellView;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return sizeCell;
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		if(_data != null)
		{
			return _data.Count;
		}
		return 0;
	}

	public void JumpToIndex(int index, bool isQuick = false)
	{
		if(_data == null)
			return;

		index = index < 0? 0 : index;

		if(index >= 0){
			Block.SetActive(true);
			// Target x is minus index times sizeCell, limited to at least -(count × sizeCell −
			// offSetX) and at most 0. For 5 rows of 200 and offSetX 600, bound is -400, so index 4
			// stops at -400 instead of -800.
			float posX = sizeCell * -index;
			float bound  = -(_data.Count * sizeCell - offSetX);

			if(posX < bound) {
				posX = bound;
			}
			if(posX > 0) {
				posX = 0;
			}
			// Block is turned on before the tween and off only when it completes.
			LeanTween.value(gameObject, ContainRectTransform.anchoredPosition3D.x, posX, isQuick ? 0: 0.1f).setOnUpdate(UpdatePos).setOnComplete(()=>{Block.SetActive(false);});
		}
	}

	public void UpdatePos(float val){
		ContainRectTransform.anchoredPosition3D = new Vector3(val, 0f, 0f);
	}
	
	Transform contain;
	public Transform Contain{
		get{
			if(contain == null){
				// Parent's child at index 1 is used as the moving content.
				contain = Parent.GetChild(1);
			}
			return contain;
		}
	}

	RectTransform containRectTransform;
	public RectTransform ContainRectTransform{
		get{
			if(containRectTransform == null){
				containRectTransform = Contain.GetComponent<RectTransform>();
			}
			return containRectTransform;
		}
	}

	public void OnBeginDrap(){
	}

	public void EndDrap(){
	}

	float pos = 0;
	/// <summary>
	/// Restarts itself each frame while the content x keeps changing. Once two samples match, it
	/// snaps to the index under the current position.
	/// </summary>
	IEnumerator CheckPos(){
		yield return new WaitForEndOfFrame();
		if(pos == Contain.localPosition.x){
			CheckIndex();
		}else{
			pos = Contain.localPosition.x;
			StartCoroutine("CheckPos");
		}
	}

	public void CheckIndex(){
		int index = GetIndex();
		JumpToIndex(index);
	}

	public int GetIndex(){
		if(Contain != null){
			// Adding 0.25 before truncating moves to the next index only past three quarters of a
			// cell. An x of -170 gives 1.1, which becomes 1, and -130 gives 0.9, which becomes 0.
			return (int)((-ContainRectTransform.anchoredPosition3D.x / sizeCell) + 0.25f);
		}
		return 0;
	}



	public GameObject LeftArrow;
	public GameObject RightArrow;
	public GameObject Block;
	public void CheckShowArrow()
	{
		// Four or more rows allow paging. Otherwise Parent is offset by 120 for two rows, 240 for
		// one, or 0 for none or three, and the content is reset to zero.
		if(_data != null && _data.Count > 3)
		{
			LeftArrow.SetActive(true);
			RightArrow.SetActive(true);
            Block.SetActive(false);
            Parent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
		else
		{
			LeftArrow.SetActive(false);
			RightArrow.SetActive(false);
            Block.SetActive(true);
            if (_data != null && _data.Count == 2)
            {
                Parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(120, 0, 0);
            }
            else if (_data != null && _data.Count == 1)
            {
                Parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(240, 0, 0);
            }
            else
            {
                Parent.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            }
            Contain.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
	}

	public void MoveLeft()
	{
		int index = GetIndex();
		JumpToIndex(index - 1);
	}
	public void MoveRight()
	{
		int index = GetIndex();
		// Past the end, JumpToIndex clamps the target to the last full page.
		JumpToIndex(index + 1);
	}

	public void AddItem()
	{
		hScroller.ReloadDataSingle();
	}

	public void InsertItem(int itemCount)
	{
		int index = GetIndex();
		hScroller.ReloadDataSingle();
		// Jumps the content to itemCount + index cells with no tween and no clamp. Index 1 with 2
		// new items puts x at -600.
		UpdatePos(-sizeCell * (itemCount + index));
	}
}
