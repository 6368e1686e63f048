/*
 * Declares the query provider whose one method returns the SQL text used to update cage meters.
 */
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants.Legacy;
using Bralavia.Enums;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICageMetersQuery : IBaseQuery
  {
    string UpdateCageMeters();
  }
}
