/*
 * Binds one PvP room slot to a PvPData.PvPRoomMember and decides, from flags on the room
 * controller, whether the slot shows a loading state, an empty state or neither. Setting
 * DataInstance stores the member in the BindingContext and reruns that decision.
 */
using UnityEngine;
using Gameprotobuf;
using Foundation.Databinding.View;

public class PvPRoomMemberController : ModuleContext, IBinding
{
	public SceneEvrarioRoom roomController;

	public BindingContext dataBinder;

	public GameObject[] positionLabels;

	/// <summary>
	/// This is the IBinding entry point. The member is not kept in this class but read back from
	/// dataBinder.
	/// </summary>
	public object DataInstance
	{
		get { return CurSlotInfo; }
		set
		{
			CurSlotInfo = (PvPData.PvPRoomMember)value;
			Start();
		}
	}

	[SerializeField]
	public PvPData.PvPRoomMember CurSlotInfo
	{
		get { return dataBinder.DataInstance as PvPData.PvPRoomMember; }
		set
		{
			dataBinder.DataInstance = value;
			NotifyProperty("CurSlotInfo", value);
		}
	}
	
	[SerializeField]
	private bool _showLoading;

	public bool ShowLoading
	{
		get { return _showLoading; }
		set
		{
			_showLoading = value;
			NotifyProperty("ShowLoading", _showLoading);
		}
	}

	[SerializeField]
	private bool _showEmpty;

	public bool ShowEmpty
	{
		get { return _showEmpty; }
		set
		{
			_showEmpty = value;
			NotifyProperty("ShowEmpty", _showEmpty);
		}
	}

	void Start()
	{
		if (CurSlotInfo == null)
		{
			return;
		}

		// A slot without an Id shows loading only while the room is searching.
		if (string.IsNullOrEmpty(CurSlotInfo.Id))
		{
			ShowLoading = roomController.IsSearching;
		}
		else
		{
			ShowLoading = false;
		}

		// For a non-host who has not picked a slot, an unfilled slot shows as empty and never as
		// loading.
		if (!roomController.IsHost
			&& !roomController.IsSelectedSlot
			&& string.IsNullOrEmpty(CurSlotInfo.Id))
		{
			ShowEmpty = true;
			ShowLoading = false;
		}
		else
		{
			ShowEmpty = false;
		}
	}
}
