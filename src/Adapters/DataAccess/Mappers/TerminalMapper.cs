using System;
using System.Linq;
using System.Data;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Enums.TerminalConfiguration.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
  /// <summary>
  /// This class receives the data from the database and turns it into domain entities.
  /// </summary>
  public class TerminalMapper : BaseMapper, ITerminalMapper, IBaseMapper
  {
    #region Public methods
    /// <summary>
    /// Mapea los datos del Protocol.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetTerminalByCashierMovement(IDataReader reader, out Terminal terminal)
    {
      // Stays null on failure. The protocol type is taken from the sct_data_type column.
      terminal = null;
      try
      {
        terminal = new Terminal
        {
          Id = GetValue<int>(reader, "te_terminal_id"),
          CollectionType = (CollectionType)GetValue<int>(reader, "te_collection_type"),
          TerminalProtocolType = (Enums.TerminalProtocolType)GetValue<int>(reader, "sct_data_type")
        };
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Mapea los datos para obtener los Terminales al hacer un soft count y conocer que meteres o beatrs modificar.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="SoftCountTerminals"></param>
    public bool MapperGetAllTerminals(IDataReader reader, out DataTable SoftCountTerminals)
    {
      // The table is never null, and it is left empty or partly loaded when the method returns
      // false.
      SoftCountTerminals = new DataTable();
      try
      {
        SoftCountTerminals.Load(reader);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Loads the gaming table rows as they come. This works the same way as MapperGetAllTerminals.
    /// </summary>
    public bool MapperGetAllGamingTables(IDataReader reader, out DataTable SoftCountGamingTables)
    {
      SoftCountGamingTables = new DataTable();
      try
      {
        SoftCountGamingTables.Load(reader);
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
