/*
 * Puts the static CashierInfo floor dual-currency check behind ICashierInfoService so callers can
 * depend on the interface.
 */
using Bralavia.Business.Cage.Service.Interfaces;
using Bralavia.CommonExtended;

namespace Bralavia.Business.Cage.Service
{
    public class CashierInfoService : ICashierInfoService
    {
        public bool IsFloorDualCurrencyEnabled()
        {
            return CashierInfo.IsFloorDualCurrencyEnabled();
        }
    }
}
