using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICageMovementMapper : IBaseMapper
  {
    /// <summary>
    /// Mapea the sql GetSqlOperationTypeFromMoneyCollection
    /// </summary>
    CageMovement MapperGetCageMovementFromMoneyCollection(long operationTypeId);

    /// <summary>
    /// Mapea los datos del CageMovement sql GetSqlGetCageMovement
    /// </summary>
    bool MapperGetCageMovement(IDataReader reader, out CageMovement cageMovement);
  }
}
