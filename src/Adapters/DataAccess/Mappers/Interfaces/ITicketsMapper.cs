using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ITicketsMapper : IBaseMapper
  {
    /// <summary>
    /// Mapea los datos de los tickets
    /// </summary>
    bool MapperGetTickets(IDataReader reader, out Tickets cageStock);
  }
}
