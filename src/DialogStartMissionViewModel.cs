/*
 * Shows the start-of-mission popup: it takes a MasterMission as the first dialog argument,
 * requests its details from MissionService, and loads a popup image into mainImage. Without push
 * mission v2, the mission's start image is used. With v2, a progress bar appears for mission ids
 * in the v2 range, and the image is picked by the attribute of the first locked user monster. The
 * bound properties notify the view through NotifyProperty, and LoadDone turns true once the image
 * is in place.
 */
using UnityEngine;
using Foundation;
using Foundation.Databinding;
using AppData;
using UnityEngine.UI;

public class DialogStartMissionViewModel : DialogContext {
    public ModuleProcessPushMission ProcessBar;

    //------------------------------------------
    // fields
    //------------------------------------------
    [SerializeField]
    private bool _loadDone;
    [SerializeField]
    private bool _isShowProcessBar;
    [SerializeField] private MasterMission _masterMission = new MasterMission();
    private MissionService missionService = SF.Get<MissionService>();

    public Image mainImage;

    public MasterMission MasterMission {
        get { return _masterMission; }
        set {
            _masterMission = value;
            NotifyProperty("MasterMission", value);
        }
    }

    public bool LoadDone {
        get { return _loadDone; }
        set {
            _loadDone = value;
            NotifyProperty("LoadDone", value);
        }
    }

    public bool IsShowProcessBar {
        get { return _isShowProcessBar; }
        set {
            _isShowProcessBar = value;
            NotifyProperty("IsShowProcessBar", value);
        }
    }

    /// <summary>
    /// Passes the parameters.
    /// </summary>
    /// <param name="args">Arguments.</param>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // With no arguments, none of the mission state changes.
        if (args != null && args.Length > 0)
        {
            LoadDone = false;
            MasterMission = args[0] as MasterMission;
            missionService.GetDetailMission(MasterMission.Id); 

            if (VersionControl.IsApplyPushMissionV2 == false)
			{
				IsShowProcessBar = false;
				TextureManager.Instance.LoadResourceToSprite(
					MasterMission.PopupStartImageId,
					sprite => OnSpriteLoaded(mainImage, sprite),
					true);
			}
			else
			{
				// Ids are parsed as integers, so the mission id and both bounds must be numeric
				// strings or int.Parse throws. The range check includes both ends.
				if (int.Parse(MasterMission.Id) >= int.Parse(GameDefine.MISSION_VER2_1) && int.Parse(MasterMission.Id) <= int.Parse(GameDefine.MISSION_VER2_13))
				{
					IsShowProcessBar = true;
					ProcessBar.InitData();
					ProcessBar.ShowAnimFlash();
				}
				else
				{
					IsShowProcessBar = false;
				}

				// Loads the image in both branches of the v2 path, with or without the progress
				// bar.
				CheckMonsterInit();
			}
        }
    }

    //------------------------------------------
    // method
    //------------------------------------------
    public void OnOkClick()
	{
		DialogCallBack(0);
	}

	/// <summary>
	/// Does nothing when the target is null, so LoadDone stays false.
	/// </summary>
	public void OnSpriteLoaded(Image Target, Sprite sprite)
	{
		if(Target != null)
		{		
			Color origin = Target.color;
			Target.color = Color.white;
			Target.sprite = sprite;
			LeanTween.value(gameObject, new Color(origin.r, origin.g, origin.b, 0), origin, 0.01f);
			LoadDone = true;
		}
	}


	public void CheckMonsterInit()
	{
		string imageID = string.Empty;

		UserMonster _ownerMonster = new UserMonster ();
		var userMonsters = SF.Get<MonsterService>().GetAllUserMonster();
		bool isInit = false;

		// Only the first locked monster in the service's order is used.
		foreach(var userMonster in userMonsters)
		{
			if(userMonster.IsLocked)
			{
				isInit = true;
				_ownerMonster = userMonster;
				break;
			}
		}

		if(isInit)
		{
			switch(_ownerMonster.AttributeType)
			{
			case AttributeTypeEnum.FIRE:
				imageID = MasterMission.PopupFireImageId;
				break;
			case AttributeTypeEnum.WATER:
				imageID = MasterMission.PopupWaterImageId;
				break;
			case AttributeTypeEnum.TREE:
				imageID = MasterMission.PopupTreeImageId;
				break;
			case AttributeTypeEnum.DARK:
				imageID = MasterMission.PopupDarkImageId;
				break;
			case AttributeTypeEnum.LIGHT:
				imageID = MasterMission.PopupLightImageId;
				break;
			}
		}

		// Falls back to the start image when no locked monster exists or its attribute is not one
		// of the five handled.
		if(string.IsNullOrEmpty(imageID))
		{
			imageID = MasterMission.PopupStartImageId;
		}

		TextureManager.Instance.LoadResourceToSprite(
			imageID,
			sprite => OnSpriteLoaded(mainImage, sprite),
			true);
	}
}
