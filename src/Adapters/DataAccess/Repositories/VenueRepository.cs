/*
 * Finds the venue tied to a cashier session by running the injected query in the caller's
 * SqlTransaction and mapping the first row.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class VenueRepository : BaseRepository, IVenueRepository
    {
        private IVenueQuery Queries { get; }
        private IVenueMapper Mappers { get; }

        public VenueRepository(IVenueQuery queries, IVenueMapper mappers)
        {
            Queries = queries;
            Mappers = mappers;
        }

        /// <summary>
        /// Returns false when the mapper rejects the row or the query throws; the exception is
        /// logged with the session id.
        /// </summary>
        public bool GetCageVenue(long cashierSessionId, SqlTransaction trx, out Venue venue)
        {
            venue = new Venue();

            try
            {
                using (var command = new SqlCommand(Queries.GetSqlCageVenue(), trx.Connection, trx))
                {
                    command.Parameters.Add("@pCashierSessionId", System.Data.SqlDbType.BigInt).Value = cashierSessionId;

                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is read; with no matching session the result is true
                        // and venue stays the new Venue created above, so a caller needing a real
                        // venue must check its fields.
                        if (reader.Read() && !Mappers.MapperGetSqlVenue(reader, out venue))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Message($@"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : cashierSessionId: {cashierSessionId}");
                Log.Exception(ex);
            }
            return false;
        }
    }
}
