using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICashierMovementMapper : IBaseMapper
  {
    /// <summary>
    /// Mapea los datos del CashierMovement
    /// </summary>
    bool MapperGetCashierMovement(IDataReader reader, out CashierMovement cashierMovement);

  }
}
