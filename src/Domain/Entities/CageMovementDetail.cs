/*
 * One line of a cage movement: its currency code, denomination, quantity and currency type. ChipId
 * is nullable, so lines without a chip can leave it unset.
 */
using Bralavia.Enums;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class CageMovementDetail
    {
        public string IsoCode { get; set; }
        public Currency Denomination { get; set; }
        public int Quantity { get; set; }
        public CageCurrencyType Type { get; set; }
        public long? ChipId { get; set; }
        public int CurrencyType { get; set; }
    }
}
