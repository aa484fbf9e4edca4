/*
 * Describes one material needed for an upgrade. It holds the required and owned quantities, plus a
 * label string built from a live count that MaterialService reports for the material's id.
 */
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class DataMaterial
    {
        /// <summary>
        /// The service lookup runs at construction, including through the empty constructor.
        /// </summary>
        private MaterialService materialService = SF.Get<MaterialService>();

        public DataMaterial()
        {

        }

        public DataMaterial(string masterId, string resource, int require, int userNum)
        {
            this.MasterMaterialId = masterId;
            this.Resource = resource;
            this.RequireQuantity = require;
            this.UserQuantity = userNum;
            // IsOK is fixed here from the count passed in. Later reads of CurQuantity refresh
            // UserQuantity but never recompute IsOK.
            this.IsOK = this.UserQuantity >= this.RequireQuantity;
        }

        public string MasterMaterialId { get; set; }

        public string Resource { get; set; }

        public int RequireQuantity { get; set; }

        public int UserQuantity { get; set; }

        public bool IsOK { get; set; }

        /// <summary>
        /// Each CurQuantity read queries the service again. When the requirement is met, the label
        /// shows the owned count capped at 99, then the markup, then the surplus capped at 99.
        /// Owned 120 with 50 required gives 99 and 70, and owned 30 with 10 required gives 30 and
        /// 20. When it is not met, with 10 required and 4 owned, the shortfall 6 is formatted into
        /// GameDefine.MATERIAL_REMAIN.
        /// </summary>
        public string CurMaterialState
        {
            get
            {
                if (CurQuantity >= RequireQuantity)
                {
                    if (CurQuantity > 99)
                    {
                        int extra = CurQuantity - RequireQuantity;
                        if (extra > 99)
                        {
                            return "99<sprite=11><#46fa5f>99";
                        }
                        return "99<sprite=11><#46fa5f>" + (CurQuantity - RequireQuantity);
                    }
                    return CurQuantity + "<sprite=11><#46fa5f>" + (CurQuantity - RequireQuantity);
                }
                else
                {
                    return string.Format(GameDefine.MATERIAL_REMAIN, RequireQuantity - CurQuantity);
                }
            }
        }

        public int CurQuantity
        {
            get
            {
                int count = 0;
                count = materialService.GetUserMaterialCount(MasterMaterialId);
                this.UserQuantity = count;
                return count;
            }
        }
    }
}
