/*
 * Click handlers for icons read the data bound to their GameObject through a BindingContext.
 * OpenMaterialDetail opens the detail dialog for the bound material's master entry, doing nothing
 * while the v2 mission unlock is locked or no master entry is found; OnPressMonster opens the
 * monster detail scene for the bound monster.
 */
using AppData;
using MyUILib;
using UnityEngine;

public class OnMaterialHolding : MonoBehaviour {
    private MaterialService materialService = SF.Get<MaterialService>();
    public void OpenMaterialDetail() {
        if (VersionControl.IsApplyPushMissionV2 && !SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_VER2_12)) {
            return;
        }
        var bindingContext = GetComponent<Foundation.Databinding.View.BindingContext>();
        if (bindingContext != null) {
            // The "as" cast yields null when the bound instance is not a DataMaterial.
            var materiaList = bindingContext.DataInstance as AppData.DataMaterial;
            var masterMaterial = materialService.FindMasterMaterial(materiaList.MasterMaterialId);
            if (masterMaterial != null)
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, false, masterMaterial);
        }
    }
}
public class OnPressIconMonster : MonoBehaviour {
    public void OnPressMonster() {
        var bindingContext = GetComponent<Foundation.Databinding.View.BindingContext>();
        var userMonster = bindingContext.DataInstance as AppData.UserMonster;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, userMonster);
    }
}
