using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ISoftCountMapper
  {
    /// <summary>
    /// Mapea los datos del SOFT Count Status, SQL: SQL_GET_SOFT_COUNT_STATUS.
    /// </summary>
    bool MapperGetSoftCountStatus(IDataReader reader, out SoftCounStatusXml SoftCountStatusXml);

    /// <summary>
    /// Mapea los datos del SOFT Count para cargar los datos, SQL: SQL_SOFT_COUNT_LOAD_DATA.
    /// </summary>
    bool MapperLoadSoftCount(IDataReader reader, ref ImportedSoftCounts TargetMoneyCollection);
  }
}
