/*
 * Builds the SQL that finds the venue a cashier session belongs to, returning its id, short name
 * and external id; the caller binds @pCashierSessionId and runs it.
 */
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class VenueQuery : BaseQuery, IVenueQuery
    {       
        public string GetSqlCageVenue()
        {
            
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("     SELECT                                  ");
            sb.AppendLine("         VE_VENUE_ID                         ");
            sb.AppendLine("       , VE_SHORTNAME                        ");
            sb.AppendLine("       , VE_EXTERNAL_VENUE_ID                ");
            sb.AppendLine(" FROM         VENUES                         ");
            // The inner join yields no row when the session is unknown or its venue id matches no
            // venue.
            sb.AppendLine(" INNER JOIN   CASHIER_SESSIONS               ");
            sb.AppendLine("   ON   CS_VENUE_ID = VE_VENUE_ID            ");
            sb.AppendLine(" WHERE   CS_SESSION_ID = @pCashierSessionId  ");

            return sb.ToString();

        }

       
    }

    
    
}
