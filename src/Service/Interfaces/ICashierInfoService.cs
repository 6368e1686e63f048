/*
 * Exposes one parameterless yes-or-no check on whether floor dual currency is enabled.
 */
namespace Bralavia.Business.Cage.Service.Interfaces
{
    public interface ICashierInfoService
    {
        /// <summary>
        /// IsFloorDualCurrencyEnabled
        /// </summary>
        /// <returns></returns>
        bool IsFloorDualCurrencyEnabled();
    }
}
