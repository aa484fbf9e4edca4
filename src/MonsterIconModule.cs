/*
 * Binds a monster icon view to a MonsterIconController. Assigning DataInstance stores the
 * controller, subscribes to its change event and fills the texts and toggled objects through Init,
 * and every later change event runs Init again. A click passes the bound controller on to
 * monsterBox.
 */
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class MonsterIconModule : MonoBehaviour, IBinding
{
    public MonsterIconController iconController;

    public MonsterBoxViewModel monsterBox;

    public Image icon;

    public TMPro.TextMeshProUGUI classLabel;

    public TMPro.TextMeshProUGUI levelLabel;

    public TMPro.TextMeshProUGUI damageLabel;

    public TMPro.TextMeshProUGUI indexLabel;

    public GameObject NewIcon,IndexText,DamageTypeLabel;
    public Text Index,Name,Damage;

    public object DataInstance
    {
        set
        {
            // Any exception in the cast, the subscription or Init is caught and only logged, so a
            // value that is not a MonsterIconController leaves the icon unbound or partly filled.
            try
            {
                this.iconController = (MonsterIconController)value;
                iconController.OnChangeMonsterIcon += new MonsterIconControllerChange(OnMonsterIconControllerChange);
                Init();
            }
            catch
            {
                Logger.LogMe("DataInstance is missing");
            }
        }
        get
        {
            return iconController;
        }
    }

    public void OnMonsterIconControllerChange(MonsterIconController monsterIconController , ActionTypeEnum act)
    {
        Init();
        Logger.Log ("index 1: " + monsterIconController.IsShowIndex + " text : " + monsterIconController.Index);
    }

    /// <summary>
    /// Init reads iconController directly, so it needs a bound controller whose UserMonster is set;
    /// DataInstance and the change handler both call it after the field is assigned.
    /// </summary>
    public void Init(){
        Name.text =  iconController.UserMonster.MonsterName;
        NewIcon.SetActive( iconController.IsNew);
        IndexText.SetActive( iconController.IsShowIndex);
        DamageTypeLabel.SetActive( iconController.IsShowDamageType);
        Index.text = iconController.Index.ToString ();
         Damage.text =  iconController.Damage.ToString();
        Logger.Log ("index 2: " + iconController.IsShowIndex + "/// text : " + iconController.Index);
    }

    public void OnClickMonster()
    {
        monsterBox.OnClickMonster(iconController);
    }

}
