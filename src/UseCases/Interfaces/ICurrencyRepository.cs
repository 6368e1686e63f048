#region Using

using System.Data;
using System.Data.SqlClient;

using Bralavia.Constants.Legacy.Cages;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// The optional isoCode defaults to an empty string and must stay last in the parameter list.
    /// </summary>
    public interface ICurrencyRepository : IBaseRepository
    {
        /// <summary>
        /// GetCurrencyDataCurrenciesUnionChips
        /// </summary>
        /// <param name="defaultIsoCode"></param>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="table"></param>
        /// <param name="isTitoMode"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        bool GetCurrencyDataCurrenciesUnionChips(string defaultIsoCode, ShowDenominationsMode showDenominations, CageOperationType operationType, out DataTable table, bool IsTitoMode, string isoCode = "");

        /// <summary>
        /// GetCurrencyDataCurrenciesUnionChips
        /// </summary>
        /// <param name="defaultIsoCode"></param>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="trx"></param>
        /// <param name="table"></param>
        /// <param name="isTitoMode"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        bool GetCurrencyDataCurrenciesUnionChips(string defaultIsoCode, ShowDenominationsMode showDenominations, CageOperationType operationType, SqlTransaction trx, out DataTable table, bool IsTitoMode, string isoCode = "");

        /// <summary>
        /// GetDefaultCurrenciesStruct
        /// </summary>
        /// <param name="collectionType"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetDefaultCurrenciesStruct(int collectionType, out DataTable table);

        /// <summary>
        /// GetDefaultCurrenciesStruct
        /// </summary>
        /// <param name="collectionType"></param>
        /// <param name="trx"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetDefaultCurrenciesStruct(int collectionType, SqlTransaction trx, out DataTable table);
    }
}
