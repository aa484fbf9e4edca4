/*
 * Runs a horizontal reward-point strip on EnhancedScroller, with this class as its delegate
 * supplying the cell count, the fixed cell width and the filled cell views. Init registers the
 * delegate once, swaps in the data, sets the arrows and shows or hides the Scroll object. When a
 * drag ends, CheckPos polls at each end of frame until the content stops moving, then snaps to the
 * nearest cell. JumpToIndex does the snapping, and the arrow buttons use it too: it tweens the
 * content's x position with LeanTween, clamped to the scrollable range.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollRewardPoint : MonoBehaviour, IEnhancedScrollerDelegate

{
    private List<UI.RewardArenaPointController> _data;
    public EnhancedScroller hScroller;
    public RewardPointView cellViewPrefab;
    public EnhancedScroller.TweenType hScrollerTweenType;
    public float hScrollerTweenTime;
    public GameObject Scroll;
    /// <summary>
    /// Width of one cell in the same units as the content's x position.
    /// </summary>
    public float sizeCell = 200;
    /// <summary>
    /// Visible width used to find the furthest scroll position.
    /// </summary>
    public float offSetX = 600;
    private bool init = false;

    public void Init(List<UI.RewardArenaPointController> list)
    {
        if (!init)
        {
            init = true;
            hScroller.Delegate = this;
        }
        _data = list;
        CheckShowArrow();
        // Cancels a snap still pending from an earlier drag; the string name matches the
        // StartCoroutine("CheckPos") calls.
        StopCoroutine("CheckPos");

        if (_data != null && _data.Count > 0)
        {
            Scroll.SetActive(true);
            hScroller.ReloadData();
        }
        else
        {
            Scroll.SetActive(false);
        }
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        RewardPointView cellView = scroller.GetCellView(cellViewPrefab) as RewardPointView;
        cellView.SetData(_data[dataIndex]);
        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return sizeCell;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        if (null != _data)
            return _data.Count;
        return 0;
    }

    public void JumpToIndex(int index)
    {
        if (_data == null)
            return;
        if (index < 0)
            index = 0;
        if (index >= 0)
        {
            // With sizeCell 200, offSetX 600 and 10 items, index 3 gives -600 and max is -(2000 -
            // 600) = -1400, so index 9 (-1800) is clamped to -1400; with too few items to fill the
            // width, max is positive and the final clamp leaves 0.
            float pos = -index * sizeCell;
            var max = -(_data.Count * sizeCell - offSetX);
            if (pos < max)
                pos = max;
            if (pos > 0)
                pos = 0;
            LeanTween.value(gameObject, ContainRectTransform.anchoredPosition3D.x, pos, 0.1f).setOnUpdate(UpdatePos);
        }
    }

    public void UpdatePos(float val)
    {
        ContainRectTransform.anchoredPosition3D = new Vector3(val, 0, 0);
    }

    private Transform contain;

    public Transform Parent;

    public Transform Contain
    {
        get
        {
            if (null == contain)
            {
                // Content is the second child of Parent; it is cached after the first lookup.
                contain = Parent.GetChild(1);
            }
            return contain;
        }
    }

    private RectTransform containRectTransform;

    public RectTransform ContainRectTransform
    {
        get
        {
            if (null == containRectTransform)
                containRectTransform = Contain.GetComponent<RectTransform>();
            return containRectTransform;
        }
    }

    public void OnBeginDrap()
    {
        StopCoroutine("CheckPos");
    }

    public void EndDrap()
    {
        if (Contain != null && Contain.childCount > 0)
        {
            pos = Contain.localPosition.x;
            StartCoroutine("CheckPos");
        }
    }

    float pos;
    private IEnumerator CheckPos()
    {
        yield return new WaitForEndOfFrame();
        // An unchanged x between two frames means inertia has finished, so it snaps; otherwise it
        // records the new x and polls again.
        if (pos == Contain.localPosition.x)
        {
            CheckIndex();
        }
        else
        {
            pos = Contain.localPosition.x;
            StartCoroutine("CheckPos");
        }
    }

    private void CheckIndex()
    {
        var index = GetIndex();
        JumpToIndex(index);
    }

    private int GetIndex()
    {
        if (Contain != null)
            return (int)(-ContainRectTransform.anchoredPosition3D.x / sizeCell + 0.25f);
        return 0;
    }

    public GameObject LeftArrow, RightArrow, Block;

    public void CheckShowArrow()
    {
        // Arrows appear only for more than 5 items; otherwise the content is put back at the
        // origin.
        if (_data != null && _data.Count > 5)
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(true);
            Block.SetActive(false);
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
        var index = GetIndex();
        // Stepping below index 0 or past the end is safe because JumpToIndex clamps both ends.
        JumpToIndex(index - 1);
    }

    public void MoveRight()
    {
        var index = GetIndex();
        JumpToIndex(index + 1);
    }

    public void ResetData()
    {
        // Empties the list so the scroller reloads with zero cells; the arrows and the Scroll
        // object keep their state.
        _data = new List<UI.RewardArenaPointController>();
        hScroller.ReloadData();
    }
}
