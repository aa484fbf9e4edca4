/*
 * Collects a filter for a guerrilla area event list and hands it to a SceneGuellaAreaViewModel
 * when the dialog hides. Attribute choices live in FilterElementController elements, where element
 * 0 is the catch-all entry and the rest are single attributes. Rarity, difficulty and book choices
 * come from toggle handlers that write straight into lists and a field. After each change,
 * IsDefaultFilter rebuilds the attribute list from the elements and updates HasFilterCondition.
 * BeforeHide then sends either a "no filter" result or the non-empty parts of the filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogGuerrillaAreaFilterViewModel : DialogContext
{
	/// <summary>
	/// Set from args[0] in PassParams and used in BeforeHide, so PassParams must run before the
	/// dialog hides.
	/// </summary>
	SceneGuellaAreaViewModel controller;
	/// <summary>
	/// Not edited by the click handlers; IsDefaultFilter rebuilds it from the active elements 1..n.
	/// </summary>
	List<AttributeTypeEnum> filterAttributes = new List<AttributeTypeEnum>();
	/// <summary>
	/// Holds at most one rarity, since each rarity handler clears the list before adding; empty
	/// means no rarity restriction.
	/// </summary>
	List<EventRarityEnum> rarities = new List<EventRarityEnum>();
	/// <summary>
	/// Empty means no difficulty restriction; the event choice fills it with five difficulties, and
	/// the other choices fill it with one.
	/// </summary>
	List<DifficultTypeEnum> dificults = new List<DifficultTypeEnum>();
	/// <summary>
	/// BookEventEnum.ALL counts as no book restriction in IsDefaultFilter.
	/// </summary>
	private BookEventEnum book;
	/// <summary>
	/// Index 0 is the catch-all entry and 1..Length-1 are single attributes; every method here
	/// indexes it that way.
	/// </summary>
	public FilterElementController[] attributes;

	/// <summary>
	/// Switched on to put the rarity, difficulty and book groups back to their default choices.
	/// </summary>
	public Toggle[] defaultToggle;
	
	[SerializeField]
	private bool _hasFilterCondition;
	/// <summary>
	/// Raises a property notification on each set, so bound UI follows every handler's
	/// recalculation.
	/// </summary>
	public bool HasFilterCondition {
		get {
			return this._hasFilterCondition;
		}
		set {
			this._hasFilterCondition = value;
			this.NotifyProperty ("HasFilterCondition", value);
		}
	}

	public DialogGuerrillaAreaFilterViewModel ()
	{
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		// args[0] is the receiving controller; an optional bool in args[1] set to false restores
		// the visual defaults. The filter lists are not cleared here.
		if (args.Length > 0) {
			controller = (SceneGuellaAreaViewModel)args [0];
			if (args.Length > 1) {
				bool resetFilter = (bool)args[1];
				if (!resetFilter) {
                    attributes[0].IsActive = true;
                    for (int i = 1; i < attributes.Length; i++)
                    {
                        attributes[i].IsActive = false;
                    }

					foreach (Toggle t in defaultToggle)
					{
						t.isOn = true;
					}
				}
			}
		}
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();
		// Falls back to child components in hierarchy order, so the first child found becomes the
		// catch-all element 0.
		if (attributes == null || attributes.Length == 0) {
			attributes = GetComponentsInChildren<FilterElementController> ();
		}
	}

	public override void AfterShow ()
	{
		base.AfterShow ();
	}

	public override void BeforeHide ()
	{
		base.BeforeHide ();
		
		// IsDefaultFilter also rebuilds filterAttributes, so it must run before the lists are
		// handed on below.
		if (IsDefaultFilter()) {
			controller.OnSetFilterConditionComplete (false, null, null, null, BookEventEnum.ALL);
		} else {
			Debug.LogFormat ("filterAttributes.Count: {0}  rarities.Count: {1} dificults.Count: {2} book: {3}", 
			                 filterAttributes.Count, rarities.Count, dificults.Count, book);
			// Empty lists are sent as null, so the receiver sees null for any part with no
			// restriction.
			controller.OnSetFilterConditionComplete (true, 
				filterAttributes.Count > 0 ? filterAttributes : null, 
				rarities.Count > 0 ? rarities : null, 
				dificults.Count > 0 ? dificults : null,
				book);
		}
	}

	public override void AfterHide ()
	{
		base.AfterHide ();
	}

	public void OnClickReset ()
	{
		// Only the attribute list and visuals are reset here; the rarity, difficulty and book
		// values change only through their toggle handlers.
		filterAttributes.Clear ();
        attributes[0].IsActive = true;
        for (int i = 1; i < attributes.Length; i++)
        {
            attributes[i].IsActive = false;
        }

		foreach (Toggle t in defaultToggle) {
			t.isOn = true;
		}
	}

	public void OnClickSetFilter ()
	{
        // Only hides; the filter itself is delivered from BeforeHide.
        Hide();
	}

	public void OnAttributeClick (GameObject control)
	{
		FilterElementController ctrl = control.GetComponent<FilterElementController>();
        // Choosing the catch-all works one way: clicking it while active does nothing, and
        // otherwise it becomes the only active element.
        if (ctrl.AttType == AttributeTypeEnum.NONE)
        {
            if (ctrl.IsActive)
                return;

            ctrl.IsActive = true;
            for (int i = 1; i < attributes.Length; i++)
            {
                attributes[i].IsActive = false;;
            }
        }
        else
        {
            // A single attribute flips, and turning one on switches the catch-all off.
            ctrl.IsActive = !ctrl.IsActive;
            if (ctrl.IsActive)
                attributes[0].IsActive = false;

            // Compares neighbours among elements 1..n, so the flag stays true only when all share
            // one state. With five attributes all on, or all off, the selection falls back to
            // element 0 alone.
            bool isDefaultSelected = true;
            for (int i = 1; i < attributes.Length - 1; i++)
            {
                if (attributes[i].IsActive != attributes[i + 1].IsActive)
                {
                    isDefaultSelected = false;
                    break;
                }
            }

            if (isDefaultSelected)
            {
                attributes[0].IsActive = true;
                for (int i = 1; i < attributes.Length; i++)
                {
                    attributes[i].IsActive = false; ;
                }
            }
        }

        HasFilterCondition = !IsDefaultFilter();
	}

	/// <summary>
	/// Rarity, difficulty and book handlers all ignore the toggle switching off, so only the newly
	/// chosen toggle changes state.
	/// </summary>
	public void OnRarity4StartClick (bool isOn)
	{
		if (!isOn)
			return;

		rarities.Clear ();
		rarities.Add (EventRarityEnum.FOUR_STAR);
        HasFilterCondition = !IsDefaultFilter();
	}

	public void OnRarity5StartClick (bool isOn)
	{
		if (!isOn)
			return;

		rarities.Clear ();
		rarities.Add (EventRarityEnum.FIVE_STAR);
        HasFilterCondition = !IsDefaultFilter();
	}

	public void OnResetRarityClick (bool isOn)
	{
		if (!isOn)
			return;

		rarities.Clear ();
        HasFilterCondition = !IsDefaultFilter();
	}

	public void OnEventDificultClick (bool isOn)
	{
		if (!isOn)
			return;

		// This choice stands for ordinary events and allows five difficulty levels at once.
		dificults.Clear ();
		dificults.Add (DifficultTypeEnum.EASY);
		dificults.Add (DifficultTypeEnum.HARD);
		dificults.Add (DifficultTypeEnum.VERY_HARD);
        dificults.Add(DifficultTypeEnum.ULTIMATE);
        dificults.Add(DifficultTypeEnum.NORMAL);
        HasFilterCondition = !IsDefaultFilter();
	}

    public void OnKingBossDificultClick(bool isOn)
    {
        if (!isOn)
            return;

        dificults.Clear();
        dificults.Add(DifficultTypeEnum.KINGBOSS);
        HasFilterCondition = !IsDefaultFilter();
    }

    public void OnExellentDificultClick(bool isOn)
    {
        if (!isOn)
            return;

        dificults.Clear();
        dificults.Add(DifficultTypeEnum.EXCELLENT);
        HasFilterCondition = !IsDefaultFilter();
    }

	public void OnResetDificultClick (bool isOn)
	{
		if (!isOn)
			return;

		dificults.Clear ();
        HasFilterCondition = !IsDefaultFilter();
	}

	public void OnBookClick (bool isOn)
	{
		if (!isOn)
			return;

		book = BookEventEnum.BOOK;
        HasFilterCondition = !IsDefaultFilter();
	}

    public void OnNoBookClick(bool isOn)
    {
        if (!isOn)
            return;

        book = BookEventEnum.NO_BOOK;
        HasFilterCondition = !IsDefaultFilter();
    }

	public void OnAllBookClick (bool isOn)
	{
		if (!isOn)
			return;

		book = BookEventEnum.ALL;
        HasFilterCondition = !IsDefaultFilter();
	}

	/// <summary>
	/// 是否是預設值  不用再讀取資料
	/// </summary>
	/// <returns><c>true</c>, if default filter, <c>false</c> otherwise.</returns>
    private bool IsDefaultFilter()
    {
        // Side effect: filterAttributes is rebuilt here from elements 1..n, or emptied when the
        // catch-all is active.
        if (!attributes[0].IsActive)
        {
            filterAttributes.Clear();
            for(int i=1 ;i<attributes.Length;i++)
            {
                if (attributes[i].IsActive) 
                    filterAttributes.Add(attributes[i].AttType);
            }
        }
        else
        {
            filterAttributes.Clear();
        }

        // Any one restriction makes the filter non-default: a book value other than ALL, or any
        // non-empty list.
        if (book != BookEventEnum.ALL || 
            filterAttributes.Count > 0 ||
            dificults.Count > 0 || 
            rarities.Count > 0)
        {
            return false;
        }

        Debug.LogFormat("<color=yellow>IsDefaultFilter:</color> {0}", true);
        return true;
    }

}
