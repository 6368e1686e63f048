/*
 * Declares a cashier movement detail repository that adds no members of its own beyond its base
 * class and interface.
 */
using Bralavia.Business.Cage.UseCases.Interfaces; 

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CashierMovementDetailRepository : BaseRepository, ICashierMovementDetailRepository
    {
        #region Ctor's

        public CashierMovementDetailRepository()
        {
        }

        #endregion
    }
}
