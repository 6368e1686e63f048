/*
 * Finds the venue for a cashier session by passing the session id and transaction to the venue
 * repository. The bool result and the out Venue come back from the repository untouched.
 */
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class VenueInteractor : BaseInteractor, IVenueInteractor
    {
        /// <summary>
        /// Each method reads this manager, so it must be set before GetCageVenue is called.
        /// </summary>
        public VenueInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        public bool GetCageVenue(long CashierSessionId, SqlTransaction Trx, out Venue ClsCageVenue)
        {
            return DataAccessManager.VenueRepository.GetCageVenue(CashierSessionId, Trx, out ClsCageVenue);
        }
    }
}
