/*
 * Declares terminal mappers: one builds a Terminal from a reader row, and two load whole result
 * sets into DataTables, each reporting success as a boolean.
 */
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ITerminalMapper : IBaseMapper
  {
    bool MapperGetTerminalByCashierMovement(IDataReader reader, out Terminal terminal);
    bool MapperGetAllTerminals(IDataReader reader, out DataTable SoftCountTerminals);
    bool MapperGetAllGamingTables(IDataReader reader, out DataTable SoftCountGamingTables);
  }
}
