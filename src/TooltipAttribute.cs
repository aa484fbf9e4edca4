/*
 * Unity property attribute holding one read-only tooltip text set in the constructor.
 */
using UnityEngine;

public class TooltipAttribute : PropertyAttribute
{
	public readonly string text;

	public TooltipAttribute(string text) { this.text = text; }
}
