/*
 * Holds one stock line for the cage: a currency ISO code, a denomination, a quantity and a
 * currency type.
 */
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class CageStock
    {
        public string IsoCode { get; set; }
        public Currency Denomination { get; set; }
        public Currency Quantity { get; set; }
        public int CageCurrencyType { get; set; }
    }
}
