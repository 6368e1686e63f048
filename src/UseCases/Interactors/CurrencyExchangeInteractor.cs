/*
 * Fetches a currency exchange description for an ISO code and exchange type from the currency
 * exchange repository. The found entity comes back through an out parameter and success as a
 * boolean.
 */
using System.Data.SqlClient;
using Bralavia.Enums;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class CurrencyExchangeInteractor : BaseInteractor, ICurrencyExchangeInteractor
    {


        public CurrencyExchangeInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        public bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, out CurrencyExchange currencyExchange)
        {
            return DataAccessManager.CurrencyExchangeRepository.GetCurrencyDescription(iscoCode, currencyExchangeType, out currencyExchange);
        }

        /// <summary>
        /// Does the same lookup as the overload above, but inside the caller's SqlTransaction so it
        /// can take part in the caller's open unit of work.
        /// </summary>
        public bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, SqlTransaction trx, out CurrencyExchange currencyExchange)
        {
            return DataAccessManager.CurrencyExchangeRepository.GetCurrencyDescription(iscoCode, currencyExchangeType, trx, out currencyExchange);
        }
    }
}
