/*
 * Serves currency and denomination tables for cage operations from the currency repository. Each
 * method has one overload that takes the caller's SqlTransaction and one that does not. Results
 * come back as DataTables through out parameters, with success as a boolean.
 */
using System.Data;
using System.Data.SqlClient;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class CurrencyInteractor : BaseInteractor, ICurrencyInteractor
    {
        public CurrencyInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        /// <summary>
        /// Marked obsolete but still fully working: every argument, including the optional IsoCode,
        /// goes to the repository unchanged.
        /// </summary>
        [System.Obsolete]
        public bool GetCurrencyDataCurrenciesUnionChips(string DefaultIsoCode, ShowDenominationsMode ShowDenominations, CageOperationType OperationType, out DataTable Table, bool IsTitoMode, string IsoCode = "")
        {
            return DataAccessManager.CurrencyRepository.GetCurrencyDataCurrenciesUnionChips(DefaultIsoCode, ShowDenominations, OperationType, out Table, IsTitoMode, IsoCode);
        }

        [System.Obsolete]
        public bool GetCurrencyDataCurrenciesUnionChips(string DefaultIsoCode, ShowDenominationsMode ShowDenominations, CageOperationType OperationType, SqlTransaction Trx, out DataTable Table, bool IsTitoMode, string IsoCode = "")
        {
            return DataAccessManager.CurrencyRepository.GetCurrencyDataCurrenciesUnionChips(DefaultIsoCode, ShowDenominations, OperationType, Trx, out Table, IsTitoMode, IsoCode);
        }

        /// <summary>
        /// CollectionType is an int passed straight through with no range check here, so the valid
        /// values are whatever the repository accepts.
        /// </summary>
        public bool GetDefaultCurrenciesStruct(int CollectionType, out DataTable Table)
        {
            return DataAccessManager.CurrencyRepository.GetDefaultCurrenciesStruct(CollectionType, out Table);
        }

        public bool GetDefaultCurrenciesStruct(int CollectionType, SqlTransaction Trx, out DataTable Table)
        {
            return DataAccessManager.CurrencyRepository.GetDefaultCurrenciesStruct(CollectionType, Trx, out Table);
        }

    }
}
