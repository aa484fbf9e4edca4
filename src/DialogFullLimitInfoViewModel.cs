/*
 * Dialog shown when a monster reaches its full limit, previewing its evolution and fusion results.
 * PassParams takes a MasterMonster and builds max-parameter preview monsters for whichever targets
 * exist, and sets flags that tell the view which previews to show. Tapping a preview opens the
 * monster image dialog, and Ok reports 0.
 */
using UnityEngine;

public class DialogFullLimitInfoViewModel : DialogContext
{
	private bool _isShowAfterEvo;

	private bool _isShowAfterFusion;

	private AppData.UserMonster _monsterEvo;

	private AppData.UserMonster _monsterFusion;

	public bool IsShowAfterEvo
	{
		get
		{
			return this._isShowAfterEvo;
		}
		set
		{
			this._isShowAfterEvo = value;
			base.NotifyProperty<bool>("IsShowAfterEvo", this._isShowAfterEvo);
		}
	}

	public bool IsShowAfterFusion
	{
		get
		{
			return this._isShowAfterFusion;
		}
		set
		{
			this._isShowAfterFusion = value;
			base.NotifyProperty<bool>("IsShowAfterFusion", this._isShowAfterFusion);
		}
	}

	public AppData.UserMonster MonsterEvo
	{
		get
		{
			return this._monsterEvo;
		}
		set
		{
			this._monsterEvo = value;
			base.NotifyProperty<AppData.UserMonster>("MonsterEvo", this._monsterEvo);
		}
	}

	public AppData.UserMonster MonsterFusion
	{
		get
		{
			return this._monsterFusion;
		}
		set
		{
			this._monsterFusion = value;
			base.NotifyProperty<AppData.UserMonster>("MonsterFusion", this._monsterFusion);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length == 1)
		{
			// args[0] must be a MasterMonster, or the direct cast throws.
			AppData.MasterMonster masterMonster = (AppData.MasterMonster)args[0];
			if (masterMonster.EvolutionObj != null)
			{
				this.MonsterEvo = SF.Get<MonsterService>().NewMonsterToShowMaxParams(masterMonster.EvolutionObj.MonsterId, true);
			}
			if (masterMonster.FusionObj != null)
			{
				this.MonsterFusion = SF.Get<MonsterService>().NewMonsterToShowMaxParams(masterMonster.FusionObj.MonsterId, true);
			}
			// MonsterEvo and MonsterFusion are not cleared in this method, so the flags also
			// reflect any preview kept from an earlier call.
			this.IsShowAfterEvo = (this.MonsterEvo != null);
			this.IsShowAfterFusion = (this.MonsterFusion != null);
		}
	}

	public void OnClickOk()
	{
		base.DialogCallBack(0, new object[0]);
	}

	public void OnStatusMonsterClick(Foundation.Databinding.View.BindingContext data)
	{
		// DataInstance must be a UserMonster, since it is cast directly; the image dialog receives
		// its master monster id.
		AppData.UserMonster userMonster = (AppData.UserMonster)data.DataInstance;
		if (userMonster != null)
		{
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_SHOW_IMAGE_MONSTER, null, new object[]
			{
				userMonster.MasterMonster.Id
			});
		}
	}
}
