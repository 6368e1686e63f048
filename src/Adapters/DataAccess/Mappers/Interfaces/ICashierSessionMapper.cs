using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICashierSessionMapper : IBaseMapper
  {
    /// <summary>
    /// Mapea las cage sessions
    /// </summary>
    bool MapperGetSqlCageSession(IDataReader reader, out CashierSession cashierSession);

    /// <summary>
    /// Mapea sesion de cashier SQL_CASHIER_SESSION
    /// </summary>
    bool MapperGetCashierSessionId(IDataReader reader, out long CashierSessionId);
  }
}
