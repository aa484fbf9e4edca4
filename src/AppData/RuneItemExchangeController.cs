/*
 * Wraps one rune-shop exchange entry for data binding and builds its price label once, in the
 * constructor. Price is a sprite tag followed by the amount. Diamond prices use sprite 1 and the
 * raw number, and every other price type uses sprite 0 with digit grouping.
 */
using AppData;
using Foundation.Databinding.Model;

namespace AppData
{
    public class RuneItemExchangeController : ModuleContext
    {
        private MasterItemExchange _curItemExchange;
        private string _price;

        public MasterItemExchange CurItemExchange
        {
            get { return _curItemExchange; }
            set
            {
                _curItemExchange = value;
                NotifyProperty("CurItemExchange", value);
            }
        }      

        public string Price
        {
            get { return _price; }
            set
            {
                _price = value;
                NotifyProperty("Price", value);
            }
        }

        public RuneItemExchangeController(MasterItemExchange item)
        {
            CurItemExchange = item;
            if (CurItemExchange != null)
            {
                GetDataRuneExchange();
            }
        }

        private void GetDataRuneExchange()
        {
            if (CurItemExchange.PriceType == PriceTypeEnum.DIAMOND)
            {
                // Diamond prices are never grouped, so 1500 shows as "<sprite=1>1500".
                Price = string.Format("{0}{1}", "<sprite=1>", CurItemExchange.Price);
            }
            else
            {
                string price;
                // Values under 10 skip the "0,0" format because it always prints at least two
                // digits, so 5 would become "05". For example, 1500 becomes "1,500", with the
                // separator taken from the current culture.
                if (CurItemExchange.Price < 10)
                {
                    price = CurItemExchange.Price.ToString();
                } else
                {
                    price = string.Format("{0:0,0}", CurItemExchange.Price);
                }

                Price = string.Format("{0}{1}", "<sprite=0>", price);               
            }
        }
    }
}
