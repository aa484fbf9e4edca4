/*
 * Drives the horizontal EnhancedScroller of guild member rows and pages through them by tweening
 * the content's anchored x position. Init registers this object as the scroller delegate on first
 * use, stores the rows, resets the position and arrows, and switches between the list and the
 * NoItem placeholder. The scroller then calls GetNumberOfCells, GetCellViewSize and GetCellView,
 * which fills recycled ItemHCGuildRakingDetailView cells. Paging works in whole cells of sizeCell
 * width: GetIndex turns the current x into an index, and JumpToIndex clamps a target and animates
 * to it, keeping Block active during the 0.1 second tween.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class ScrollGuildDetailRanking : MonoBehaviour, IEnhancedScrollerDelegate
{
    public DialogHeroesChallengeGuildRankingDetailViewModel DialogHeroesChallengeGuildRankingDetailViewModel;
    private List<GuildRakingDetailData> _data;
    public EnhancedScroller hScroller;
    public ItemHCGuildRakingDetailView cellViewPrefab;
    public GameObject NoItem;
    public GameObject Scroll;
    /// <summary>
    /// Guards the one-time delegate assignment in Init.
    /// </summary>
    private bool init = false;
    public float sizeCell = 200;
    /// <summary>
    /// Width subtracted from the total row width to find the farthest allowed scroll position in
    /// JumpToIndex.
    /// </summary>
    public float offSetX = 600;
    public Transform Parent;
    public Transform contain;
    public RectTransform containRectTransform;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    public GameObject Block;

    public void Init(List<GuildRakingDetailData> listGuildRankingData)
    {
        if (!init)
        {
            init = true;
            hScroller.Delegate = this;
        }

        _data = listGuildRankingData;
        // Runs before ReloadData and resets the content to x 0, so each Init starts at the first
        // row.
        CheckShowArrow();
        if (_data != null && _data.Count > 0)
        {
            NoItem.SetActive(false);
            Scroll.SetActive(true);
            hScroller.ReloadData();

        }
        else {
            NoItem.SetActive(true);
            Scroll.SetActive(false);
        }

    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        ItemHCGuildRakingDetailView cellView = scroller.GetCellView(cellViewPrefab) as ItemHCGuildRakingDetailView;
        cellView.SetData(_data[dataIndex]);
        // When the cell for the last row is built, the view model's
        // ScrollPersonalRankingValueChange is called with false.
        if (dataIndex == _data.Count - 1)
        {
            DialogHeroesChallengeGuildRankingDetailViewModel.ScrollPersonalRankingValueChange(false);
        }
        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return sizeCell;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        if (_data != null)
            return _data.Count;
        return 0;
    }

    /// <summary>
    /// Clamps the target x between 0 and -(rows * sizeCell - offSetX). With the default sizes and
    /// 10 rows the limit is -(2000 - 600) = -1400, so index 9, at -1800, stops at -1400; negative
    /// indexes go to 0. With three or fewer rows the limit is not negative, and every target ends
    /// at 0.
    /// </summary>
    public void JumpToIndex(int index)
    {
        if (_data == null)
        {
            return;
        }
        index = index < 0 ? 0 : index;
        if (index >= 0)
        {
            Block.SetActive(true);
            float posx = -index * sizeCell;
            float maxPosX = -(_data.Count * sizeCell - offSetX);
            if (posx < maxPosX)
            {
                posx = maxPosX;
            }
            if (posx > 0)
            {
                posx = 0;
            }
            LeanTween.value(gameObject, ContainRectTransform.anchoredPosition3D.x, posx, 0.1f).setOnUpdate(UpdatePos).setOnComplete(() =>
            {
                Block.SetActive(false);
            });
        }
    }

    public void UpdatePos(float val)
    {
        ContainRectTransform.anchoredPosition3D = new Vector3(val, 0, 0);
    }

    public Transform Contain
    {
        get 
        {
            // The content object is taken lazily as the first child of Parent and then cached;
            // while Parent has no child it stays null.
            if (contain == null && Parent.childCount > 0)
            {
                contain = Parent.GetChild(0);
            }
            return contain;
        }
    }

    public RectTransform ContainRectTransform
    {
        get
        {
            if (containRectTransform == null)
            {
                containRectTransform = Contain.GetComponent<RectTransform>();
            }
            return containRectTransform;
        }
    }

    private void CheckIndex()
    {
        int index = GetIndex();
        JumpToIndex(index);
    }

    private int GetIndex()
    {
        if (Contain != null)
        {
            // Truncates after adding a quarter cell, so the index advances once the content has
            // moved three quarters of a cell: x -350 gives 1.75 + 0.25 = 2, while x -340 gives
            // 1.95, which becomes 1.
            return (int)(-ContainRectTransform.anchoredPosition3D.x / sizeCell + 0.25f);
        }
        return 0;
    }

    public void CheckShowArrow()
    {
        // Arrows appear only for more than three rows; with three or fewer, Block is left active
        // instead.
        if (_data != null && _data.Count > 3)
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(true);
            Block.SetActive(false);
            Contain.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        else
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(false);
            Block.SetActive(true);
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
        // Places the content itemCount cells beyond the current index without a tween: index 2 and
        // three new items give x -1000 with sizeCell 200.
        UpdatePos(-sizeCell * (itemCount + index));
    }
}
