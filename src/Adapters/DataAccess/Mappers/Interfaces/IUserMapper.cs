using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface IUserMapper
  {
    /// <summary>
    /// Mapea los datos del usuario para generar la tabla de Usuarios, SQL: SQL_GET_USERS.
    /// </summary>
    bool MapperGetUser(IDataReader reader, out User user);
  }
}
