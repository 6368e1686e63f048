/*
 * Declares one parameterless method returning query text as a string, extending IBaseQuery.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    public interface IUserQuery : IBaseQuery
    {
        /// <summary>
        /// GetUserQuery
        /// </summary>
        /// <returns></returns>
        string GetUserQuery();
    }
}
