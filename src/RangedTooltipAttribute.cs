/*
 * Unity property attribute holding tooltip text and a float minimum and maximum, all fixed in the
 * constructor.
 */
using System;
using UnityEngine;

public class RangedTooltipAttribute : PropertyAttribute
{
	public readonly float min;
	public readonly float max;
	public readonly String text;

	public RangedTooltipAttribute(String text, float min, float max)
	{
		this.text = text;
		this.min = min;
		this.max = max;
	}
}
