/*
 * Drives a horizontal EnhancedScroller of guild ranking rows. Init stores the list and sets the
 * arrow and offset layout, then shows the scroll area and reloads it, or shows the empty
 * placeholder. The scroller calls back into the delegate methods for the cell count, cell size and
 * cell views, and reaching the first or last cell is reported to the view model. Paging moves the
 * content RectTransform directly with LeanTween in whole steps of sizeCell, clamped so the last
 * page still fills offSetX of width, and Block stays active while a tween runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;


public class ScrollGuildRanking : MonoBehaviour, IEnhancedScrollerDelegate
{
	public SceneGuildTopViewModel SceneGuildTopViewModel;

	public List<GuildRankingData> _data;

	public EnhancedScroller hScroller;		// Horizontal list
	public GuildRankingView cellViewPrefab;

	// tweening types for each scroller
	public EnhancedScroller.TweenType hScrollerTweenType = EnhancedScroller.TweenType.immediate;
	public float hScrollerTweenTime = 0f;
	public float sizeCell = 200f;
	public float offSetX = 600f;

	public GameObject NoItem;
	public GameObject Scroll;
	private bool init = false;

	public Transform Parent;

	public void Init(List<GuildRankingData> listGuildRankingData)
	{
		if(init == false)
		{
			init = true;
			// The delegate is assigned on the first call only, so later Init calls just swap the
			// data.
			hScroller.Delegate = this;
		}
		_data = listGuildRankingData;
        // CheckShowArrow reads _data, so it has to run after the new list is assigned.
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
		// An empty list makes GetNumberOfCells return 0, but NoItem and Scroll keep their current
		// state.
		_data = new List<GuildRankingData>();
		hScroller.ReloadData();
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		GuildRankingView cellView = scroller.GetCellView(cellViewPrefab) as GuildRankingView;
		cellView.SetData(_data[dataIndex], dataIndex);
		// A one-item list reaches both ends at index 0, and only true is reported.
		if(dataIndex == 0 || dataIndex == _data.Count -1)
		{
			SceneGuildTopViewModel.ScrollGuildRankingValueChange(dataIndex == 0);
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
			// With sizeCell 200, offSetX 600 and 10 items, index 9 gives -1800 and bound -1400, so
			// the tween stops at -1400. With 2 items bound is +200, so posX is first raised to 200
			// and then cut back to 0.
			float posX = sizeCell * -index;
			float bound  = -(_data.Count * sizeCell - offSetX);

			if(posX < bound) {
				posX = bound;
			}
			if(posX > 0) {
				posX = 0;
			}
			// Even with isQuick the move still goes through LeanTween with zero duration, and
			// Block is turned off only in the completion callback.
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
				// Caches the second child of Parent, so Parent needs at least two children.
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
	/// Samples the content x once per frame until it stops changing, then snaps to the nearest
	/// index through CheckIndex. pos keeps the last sample between runs.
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
			// Rounds down unless three quarters of the next cell have passed. An x of -250 gives
			// 1.5, which becomes 1, and -360 gives 2.05, which becomes 2. A small positive x such
			// as 100 gives -0.25, which the cast truncates to 0.
			return (int)((-ContainRectTransform.anchoredPosition3D.x / sizeCell) + 0.25f);
		}
		return 0;
	}



	public GameObject LeftArrow;
	public GameObject RightArrow;
	public GameObject Block;
	public void CheckShowArrow()
	{
		// More than three entries turn on the arrows and hide Block. Three or fewer hide the
		// arrows, keep Block active, shift Parent right by 120 for two entries or 240 for one, and
		// reset the content to zero.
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
		// Moving left from index 0 asks for -1, which JumpToIndex clamps to 0.
		JumpToIndex(index - 1);
	}
	public void MoveRight()
	{
		int index = GetIndex();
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
		// Sets the position at once, with no tween and no clamping. At index 2 with 3 new items
		// the content moves to -1000.
		UpdatePos(-sizeCell * (itemCount + index));
	}
}
