/*
 * Empty base for query classes; it holds no state and its constructor does nothing.
 */
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class BaseQuery : IBaseQuery
    {
        public BaseQuery()
        {
        }
    }
}
