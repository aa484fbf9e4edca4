/*
 * Holds an integer index together with a float distance value.
 */
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class IndexOf{
	public int index;
	public float distance;
}
