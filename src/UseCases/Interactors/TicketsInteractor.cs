/*
 * Keeps the data access manager passed to its constructor and defines no ticket operations or
 * other members.
 */
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class TicketsInteractor : BaseInteractor, ITicketsInteractor
    {
        public TicketsInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }
    }
}
