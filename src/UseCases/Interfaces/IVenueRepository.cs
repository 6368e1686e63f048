/*
 * Declares how the cage venue is fetched for a cashier session id, inside a SqlTransaction, with
 * the venue returned through an out parameter.
 */
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface IVenueRepository : IBaseRepository
    {
        bool GetCageVenue(
            long cashierSessionId,
            System.Data.SqlClient.SqlTransaction trx,
            out Venue venue);
    }
}
