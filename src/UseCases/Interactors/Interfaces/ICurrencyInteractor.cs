#region Using

using System.Data;
using System.Data.SqlClient;

using Bralavia.Constants.Legacy.Cages;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// IsTitoMode comes before the optional IsoCode because optional parameters must come last in
    /// C#.
    /// </summary>
    public interface ICurrencyInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetCurrencyDataCurrenciesUnionChips
        /// </summary>
        /// <param name="DefaultIsoCode"></param>
        /// <param name="ShowDenominations"></param>
        /// <param name="OperationType"></param>
        /// <param name="Table"></param>
        /// <param name="IsoCode"></param>
        /// <returns></returns>
        bool GetCurrencyDataCurrenciesUnionChips(string DefaultIsoCode, ShowDenominationsMode ShowDenominations, CageOperationType OperationType, out DataTable Table, bool IsTitoMode, string IsoCode = "");

        /// <summary>
        /// GetCurrencyDataCurrenciesUnionChips
        /// </summary>
        /// <param name="DefaultIsoCode"></param>
        /// <param name="ShowDenominations"></param>
        /// <param name="OperationType"></param>
        /// <param name="Trx"></param>
        /// <param name="Table"></param>
        /// <param name="IsoCode"></param>
        /// <returns></returns>
        bool GetCurrencyDataCurrenciesUnionChips(string DefaultIsoCode, ShowDenominationsMode ShowDenominations, CageOperationType OperationType, SqlTransaction Trx, out DataTable Table, bool IsTitoMode, string IsoCode = "");

        /// <summary>
        /// GetDefaultCurrenciesStruct
        /// </summary>
        /// <param name="CollectionType"></param>
        /// <param name="Table"></param>
        /// <returns></returns>
        bool GetDefaultCurrenciesStruct(int CollectionType, out DataTable Table);

        /// <summary>
        /// GetDefaultCurrenciesStruct
        /// </summary>
        /// <param name="CollectionType"></param>
        /// <param name="Trx"></param>
        /// <param name="Table"></param>
        /// <returns></returns>
        bool GetDefaultCurrenciesStruct(int CollectionType, SqlTransaction Trx, out DataTable Table);
    }
}
