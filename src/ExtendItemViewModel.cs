/*
 * Fills one shop row's labels from an ExtendItem. Setting DataInstance stores the item and redraws
 * at once, so ShopAction must be set before data is bound. The title is copied as is, while price
 * and extension step go through the format strings for the chosen box action. ExtendItem only
 * holds the four values it is built with.
 */
using UnityEngine;
using Foundation.Databinding.View;
using TMPro;
using UnityEngine.UI;


public class ExtendItemViewModel : BindingContext
{

	public ExtendItem _extendItem;
	public TextMeshProUGUI Title;
	public TextMeshProUGUI Price;
	public TextMeshProUGUI ExtendNum;
	public Image Icon;

	public SceneExtendBoxViewModel.ShopAction ShopAction;

	public override object DataInstance
	{
		get
		{
			return _extendItem;
		}
		set
		{
			_extendItem = (ExtendItem)value;
			UpdateData();
		}
	}

	public void UpdateData()
	{
		if (_extendItem != null)
		{
			Title.text = _extendItem.Title;
			// A null item leaves every label as it was. A ShopAction other than these two cases
			// leaves Price and ExtendNum showing their previous text.
			switch (ShopAction) {

			case SceneExtendBoxViewModel.ShopAction.EXTEND_MONSTER_BOX:
				Price.text = string.Format (GameDefine.EXTEND_MONSTER_BOX_COST, _extendItem.Price);
				ExtendNum.text = string.Format (GameDefine.EXTEND_MONSTER_BOX_STEP, _extendItem.ExtendNum);
				break;
			case SceneExtendBoxViewModel.ShopAction.EXTEND_SKILL_BOX:
				Price.text = string.Format (GameDefine.EXTEND_SKILL_BOX_COST, _extendItem.Price);
				ExtendNum.text = string.Format (GameDefine.EXTEND_SKILL_BOX_STEP, _extendItem.ExtendNum);
				break;
			}
		}
	}

}

public class ExtendItem
{
	public string Title;
	public int Price;
	public int ExtendNum;
	public string Icon;
	public ExtendItem(string title, int price, int extendNum, string icon)
	{
		Title = title;
		Price = price;
		ExtendNum = extendNum;
		Icon = icon;
	}
}
