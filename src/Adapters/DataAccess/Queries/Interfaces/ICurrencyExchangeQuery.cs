/*
 * Declares the query provider whose one method returns the SQL text for a currency description.
 */
using System.Data.SqlClient;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Domain.Dtos;
using Bralavia.Enums;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICurrencyExchangeQuery : IBaseQuery
  {
      string GetSqlGetCurrencyDescription();
  }
}
