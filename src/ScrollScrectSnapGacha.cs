/*
 * Snaps a horizontal gacha banner scroller to the button nearest a center marker and shows or
 * hides the arrow buttons to match. While the gacha view is shown and isStart is set, FixedUpdate
 * measures each button's distance to center and stores the nearest index in minButtonNum. EndDrag
 * and the arrow handlers then tween the panel to a multiple of bttnDistance, the button spacing
 * measured on the first pass. MoveToIndex positions the panel directly once the button list has
 * reached its expected size.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ScrollScrectSnapGacha : MonoBehaviour {

	public RectTransform panel;  //to hold the scroll panel
    public List<RectTransform> btn;
    public RectTransform center; //Center to compare the distance for each button
    private float[] distance; //All button' distance to the center
	/// <summary>
	/// Spacing in anchored units between the first two buttons; it stays 0 until FixedUpdate has
	/// run with buttons present, and every panel move multiplies it.
	/// </summary>
	private int bttnDistance; //Will hold the distance between the buttons.
    private int minButtonNum;  //to hold the number of the button, with smallest distance to center

    public bool isStart = false;
    public GameObject leftArrow;
    public GameObject rightArrow;

    public ScrollRect scrollRect;

    private SceneGachaViewModel gacha;
    public SceneGachaViewModel Gacha { get { if (gacha == null) { gacha = (FindObjectOfType<SceneGachaViewModel>()).GetComponent<SceneGachaViewModel>(); } return gacha; } set { gacha = value; } }

    void FixedUpdate () {
        if (Gacha != null && Gacha.Status == BaseContext.ContextStatus.SHOW && btn != null && isStart)
        {
            try
            {
                if (btn != null && btn.Count > 0 && center != null)
                {
                    if (distance == null)
                    {
                        // First pass only: the array and the spacing are set once. The spacing
                        // needs at least two buttons; with fewer, the index error is caught and
                        // logged below.
                        distance = new float[btn.Count];
                        //Get distance between buttons
                        bttnDistance = (int)Mathf.Abs(btn[1].GetComponent<RectTransform>().anchoredPosition.x - btn[0].GetComponent<RectTransform>().anchoredPosition.x);
                    }
                    if (distance != null && distance.Length > 0)
                    {
                        // Buttons can be added after the first pass, so the array is resized to
                        // match the list.
                        if (distance.Length != btn.Count)
                        {
                            distance = new float[btn.Count];
                        }
                        for (int i = 0; i < btn.Count; i++)
                        {
                            if (btn[i] != null)
                            {
                                // Only the world-space x distance counts; vertical offset is
                                // ignored.
                                distance[i] = Mathf.Abs(center.transform.position.x - btn[i].transform.position.x);
                            }
                        }
                        float minDistance = Mathf.Min(distance); // get the min distance
                        for (int a = 0; a < btn.Count; a++)
                        {
                            if (distance.Length > a)
                            if (minDistance == distance[a]) // get the min distance
                            {
                                minButtonNum = a;
                                    // The right arrow is hidden at index 0 and the left arrow at
                                    // the last index.
                                    rightArrow.SetActive(minButtonNum != 0);

                                    leftArrow.SetActive((minButtonNum != btn.Count - 1));
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }

    public void StartDrag()
    {
    }

	public void EndDrag(){
        // Snapping applies only when there are more than four master gacha entries.
        if (Gacha.listMasterGacha.Count > 4)
        {
            scrollRect.StopMovement();
            // Inertia is stopped first so the scroll rect does not move against the tween. The
            // target is minus minButtonNum times the spacing: button 2 with spacing 300 snaps to x
            // = -600 over 0.25 s.
            LeanTween.moveLocalX(panel.gameObject, (float)(minButtonNum * -bttnDistance), 0.25f);
        }
    }

    public void OnClickLeft()
    {
        // Shifts the panel by one spacing, then EndDrag snaps to whichever button FixedUpdate has
        // found nearest.
        LeanTween.moveLocalX(panel.gameObject, panel.anchoredPosition.x - bttnDistance, 0.25f).setOnComplete(EndDrag);
    }
    public void OnClickRight()
    {
        LeanTween.moveLocalX(panel.gameObject, panel.anchoredPosition.x + bttnDistance, 0.25f).setOnComplete(EndDrag);
    }

    public void MoveToButton(int index)
    {
        if (gameObject.activeSelf)
            StartCoroutine(MoveToIndex(index));
    }

    IEnumerator MoveToIndex(int index)
    {
        // Starting from the center position makes the offset below absolute instead of being added
        // to the previous scroll.
        panel.anchoredPosition = center.anchoredPosition;
        if (index == 0)
            yield break;

        // Waits frame by frame until the button list holds three fewer entries than
        // listMasterGacha.
        while(Gacha.listMasterGacha.Count-3 != btn.Count)
        {
            yield return null;
        }

        // Index 2 with spacing 300 places the panel at center x minus 600.
        panel.anchoredPosition = new Vector2(panel.anchoredPosition.x - bttnDistance * index, center.anchoredPosition.y);
    }

}
