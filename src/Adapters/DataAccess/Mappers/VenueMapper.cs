using System;
using System.Linq;
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
  /// <summary>
  /// This class receives the data from the database and turns it into domain entities.
  /// </summary>
  public class VenueMapper : BaseMapper, IVenueMapper, IBaseMapper
  {
    #region Public methods
    /// <summary>
    /// Mapea los datos de la venue.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetSqlVenue(IDataReader reader, out Venue venue)
    {
      // There is no try block here, unlike the other mappers. A read error surfaces as an
      // exception, and the method never returns false.
      venue = new Venue
        {
          Id = GetValue<Int32>(reader, "VE_VENUE_ID"),
          ExternalId = GetValue<String>(reader, "VE_EXTERNAL_VENUE_ID"),
          Name = GetValue<String>(reader, "VE_SHORTNAME")
        };
      return true;
    }
    #endregion
  }
}
