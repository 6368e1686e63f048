/*
 * Returns the fixed text CageUpdateMeter as the query for updating cage meters; no SQL runs here.
 */
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CageMetersQuery : BaseQuery, ICageMetersQuery
    {
        public string UpdateCageMeters()
        {
            return "CageUpdateMeter";
        }
    }
}
