using UnityEngine;
using System;

public class ViewPresenter : MonoBehaviour
{

	/// <summary>
	/// Screen size is read once when the presenter awakes, so later resolution changes are
	/// not reflected. With a 640 px wide screen u = 1.
	/// </summary>
	protected float w;
	protected float h;

	protected float u;

	public ViewPresenter () {
	}

	protected virtual void Awake () {
		w = Screen.width;
		h = Screen.height;
		u = Screen.width / 640f;
	}

	/// <summary>
	/// Raised after the view has been loaded into memory.
	/// This event is a good place to perform additional initialization.
	/// </summary>
	public event System.EventHandler ViewDidLoad;

	/// <summary>
	/// Triggers the ViewDidLoad event.
	/// This can be overriden by derived presenters, but it is recommended to be invoked from the
	/// base class as the last statement.
	/// </summary>
	public virtual void Load () {
		// The null check lets Load run with no subscribers without throwing.
		if (ViewDidLoad != null)
			ViewDidLoad (this, EventArgs.Empty);
	}

	/// <summary>
	/// Called immediately before the view will become visible.
	/// </summary>
	public virtual void Show ()
	{
	}

	/// <summary>
	/// Called immediately before the view will be removed from visibility.
	/// </summary>
	public virtual void Hide ()
	{
	}

	/// <summary>
	/// Virtual method for enabling the view.
	/// </summary>
	public virtual void Enable ()
	{
	}

	/// <summary>
	/// Virtual method for disabling the view.
	/// </summary>
	public virtual void Disable ()
	{
	}
}
