/*
 * Stores the data access manager passed to its constructor and declares no other members or
 * operations.
 */
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class CashierMovementDetailInteractor : BaseInteractor, ICashierMovementDetailInteractor
    {

        public CashierMovementDetailInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }
    }
}
