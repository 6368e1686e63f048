/*
 * Declares the mapping of one reader row into a Venue, reporting success as a boolean.
 */
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface IVenueMapper : IBaseMapper
  {
    bool MapperGetSqlVenue(IDataReader reader, out Venue venue);
  }
}
