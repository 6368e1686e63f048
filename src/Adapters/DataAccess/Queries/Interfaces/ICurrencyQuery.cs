#region Using

using Bralavia.Constants.Legacy.Cages;

#endregion

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    /// <summary>
    /// Each method returns SQL text only; the caller runs it. The optional isoCode defaults to an
    /// empty string, so a caller that omits it takes the method's own unfiltered path.
    /// </summary>
    public interface ICurrencyQuery : IBaseQuery
    {
        /// <summary>
        /// GetSqlGetCurrencyDataCurrenciesUnionChips
        /// </summary>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="isTitoMode"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        string GetSqlGetCurrencyDataCurrenciesUnionChips(ShowDenominationsMode showDenominations, CageOperationType operationType, bool IsTitoMode, string isoCode = "");

        /// <summary>
        /// GetSqlGetCurrencyDataCurrencies
        /// </summary>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        string GetSqlGetCurrencyDataCurrencies(ShowDenominationsMode showDenominations, CageOperationType operationType, bool IsTitoMode, string isoCode = "");

        /// <summary>
        /// GetSqlGetCurrencyDataChips
        /// </summary>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        string GetSqlGetCurrencyDataChips(ShowDenominationsMode showDenominations, CageOperationType operationType, string isoCode = "");

        /// <summary>
        /// GetSqlDefaultCurrenciesStruct
        /// </summary>
        /// <returns></returns>
        string GetSqlDefaultCurrenciesStruct();
    }
}
