/*
 * Describes a downloadable resource and provides a comparer that orders resources newest version
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ResourceData
{
	public long Id { get; set; }
	public string Link { get; set; }
	public string Checksum { get; set; }
	public long Version { get; set; }
	public string Extension { get; set; }
	public string FileName { get; set; }
}

public class SortResourceByVersionDesc : IComparer<ResourceData>
{
	/// <summary>
	/// Returns -1 when a has the higher Version, so List.Sort puts it first; for example, versions
	/// 3, 7, 5 sort to 7, 5, 3. Equal versions compare as 0.
	/// </summary>
	public int Compare(ResourceData a, ResourceData b)
	{
		if (a.Version > b.Version) {
			return -1;
		}
		if (a.Version < b.Version) {
			return 1;
		}
		return 0;
	}
}
