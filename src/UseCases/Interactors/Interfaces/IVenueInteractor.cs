/*
 * Interactor contract that resolves a Venue from a cashier session id inside a caller-supplied
 * SqlTransaction. It returns the Venue through an out parameter and reports success as a bool.
 */
#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    public interface IVenueInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetCageVenue
        /// </summary>
        /// <param name="CashierSessionId"></param>
        /// <param name="Trx"></param>
        /// <param name="ClsCageVenue"></param>
        /// <returns></returns>
        bool GetCageVenue(long CashierSessionId, SqlTransaction Trx, out Venue ClsCageVenue);
    }
}
