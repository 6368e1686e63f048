#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

using Bralavia.Enums;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// Mirrors ICurrencyExchangeInteractor; only the out parameter name differs in casing.
    /// </summary>
    public interface ICurrencyExchangeRepository : IBaseRepository
    {
        /// <summary>
        /// GetCurrencyDescription
        /// </summary>
        /// <param name="iscoCode"></param>
        /// <param name="currencyExchangeType"></param>
        /// <param name="currencyExchange"></param>
        /// <returns></returns>
        bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, out CurrencyExchange currencyExchange);

        /// <summary>
        /// GetCurrencyDescription
        /// </summary>
        /// <param name="iscoCode"></param>
        /// <param name="currencyExchangeType"></param>
        /// <param name="trx"></param>
        /// <param name="CurrencyExchange"></param>
        /// <returns></returns>
        bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, SqlTransaction trx, out CurrencyExchange CurrencyExchange);
    }
}
