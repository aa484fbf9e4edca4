/*
 * Lets several skill buttons share one description panel. Each button reads its skill from its own
 * binding, points the panel's binding at that skill and toggles its own shown flag.
 */
using UnityEngine;
using Foundation.Databinding.View;



using Foundation.Databinding;
using AppData;
using Foundation.Databinding.Model;

[BasicView]
public class DescriptionSkillButton : ModuleContext
{
    [SerializeField]
    private bool _isShowDescription = false;

    public BindingContext bindingContext;
    public GameObject Description;
    AppData.MasterSkill _masterSkill;

    public bool IsShowDescription
    {
        get
        {
            return _isShowDescription;
        }
        set
        {
            _isShowDescription = value;
            NotifyProperty("IsShowDescription", _isShowDescription);
        }
    }

    public AppData.MasterSkill MasterSkill
    {
        get
        {
            // The skill is read from the binding once and then cached, so later binding changes
            // appear only through the setter.
            if (_masterSkill == null)
            {
                _masterSkill = bindingContext.DataInstance as AppData.MasterSkill;
            }
            return _masterSkill;
        }
        set
        {
            _masterSkill = value;
            NotifyProperty("MasterSkill", _masterSkill);
        }
    }

    public void OnClickDescriptionSkillButton()
    {
        // The panel shows another button's skill, so this button first resets to hidden. For
        // example, tapping B while A is open leaves B shown, and tapping B again hides it.
        if (Description.GetComponent<BindingContext>().DataInstance != bindingContext.DataInstance)
        {
            if (Description.activeSelf)
            {
                IsShowDescription = false;
            }
        }
				
		Description.GetComponent<BindingContext>().DataInstance = MasterSkill;
        IsShowDescription = !IsShowDescription;    
    }
}
