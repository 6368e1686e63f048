#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

using Bralavia.Enums;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// The parameter name iscoCode is kept as declared; it carries the currency ISO code.
    /// </summary>
    public interface ICurrencyExchangeInteractor : IBaseInteractor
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
        /// <param name="currencyExchange"></param>
        /// <returns></returns>
        bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, SqlTransaction trx, out CurrencyExchange currencyExchange);
    }
}
