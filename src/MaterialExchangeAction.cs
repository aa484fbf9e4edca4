/*
 * Records an exchange of one material for another. The constructor stores the source and target
 * ids with their quantities, and Serialize writes all four under fixed keys.
 */
using System.Collections.Generic;

public class MaterialExchangeAction : ActionBase
{
    public string FromMaterialId { get; set; }
    public int FromMaterialQuantity { get; set; }
    public string ToMaterialId { get; set; }
    public int ToMaterialQuantity { get; set; }

    /// <summary>
    /// toQuantity defaults to 1, so a call with three arguments logs one unit received. Quantities
    /// are stored as given, with no range check.
    /// </summary>
    public MaterialExchangeAction(string fromMaterial, int fromQuantity, string toMaterial, int toQuantity = 1)
    {
        actionType = ActionLogType.MATERIAL_EXCHANGE;

        FromMaterialId = fromMaterial;
        FromMaterialQuantity = fromQuantity;
        ToMaterialId = toMaterial;
        ToMaterialQuantity = toQuantity;
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "from_material_id", FromMaterialId },
            { "from_material_quantity", FromMaterialQuantity },
            { "to_material_id", ToMaterialId },
            { "to_material_quantity", ToMaterialQuantity }
        };
    }
}
