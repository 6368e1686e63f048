using System;
using System.Linq;
using System.Data;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
  /// <summary>
  /// This class receives the data from the SQL View V (View)_USERS and turns them into domain entities.
  /// </summary>
  public class UserMapper : BaseMapper, IUserMapper
  {
    #region Public methods
    /// <summary>
    /// Mapea los datos del usuario para generar la tabla de Usuarios, SQL: SQL_GET_USERS.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetUser(IDataReader reader, out User user)
    {
      // Stays null when any of the three columns fails to read. Only true means a User was built.
      user = null;
      try
      {
        user = new User
        {
          Id = GetValue<int>(reader, "GU_USER_ID"),
          Name = GetValue<string>(reader, "GU_USERNAME"),
          FullName = GetValue<string>(reader, "GU_FULL_NAME")
        };
        return true;
      }
      catch (Exception)
      {
        return false;
      }              
    }
    #endregion
  }
}
