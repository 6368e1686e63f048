/*
 * Declares one parameterless method returning query text as a string, extending IBaseQuery.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    public interface IVenueQuery : IBaseQuery
    {
        /// <summary>
        /// GetSqlCageVenue
        /// </summary>
        /// <returns></returns>
        string GetSqlCageVenue();
    }
}
