using System.Data;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants.Legacy;
using Bralavia.Enums;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICageMetersMapper : IBaseMapper
  {
    /// <summary>
    /// Update cage meters (1. Read 2.Update), SQL SQL_UPDATE_CAGE_METERS
    /// </summary>
    bool UpdateCageMeters(IDataReader reader, out decimal ResultMeters, out decimal ResultSessionMeters);
  }
}
