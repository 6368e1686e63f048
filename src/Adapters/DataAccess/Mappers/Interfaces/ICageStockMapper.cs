using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICageStockMapper : IBaseMapper
  {
    /// <summary>
    /// Mapea los datos del CageStock
    /// </summary>
    bool MapperGetCageStock(IDataReader reader, out CageStock cageStock);
  }
}
