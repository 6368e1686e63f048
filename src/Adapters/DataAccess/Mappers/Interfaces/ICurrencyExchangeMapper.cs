using System.Data;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICurrencyExchangeMapper : IBaseMapper
  {
    /// <summary>
    /// Mapea los datos de un CurrencyExchange sql GetSqlGetCurrencyDescription
    /// </summary>
    bool MapperGetCurrencyExchange(IDataReader reader, out CurrencyExchange currencyExchange);
  }
}
