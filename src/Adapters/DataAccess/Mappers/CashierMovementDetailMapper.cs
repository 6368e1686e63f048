/*
 * A cashier movement detail mapper adding no members beyond BaseMapper's GetValue.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CashierMovementDetailMapper : BaseMapper, Interfaces.ICashierMovementDetailMapper
    {
    }
}
