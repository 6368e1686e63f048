#region Using

using System.Data.SqlClient;

using Bralavia.Constants.Legacy.CageMeters;

using Bralavia.Enums;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// Parameter order differs from the summary: ResultMeters and ResultSessionMeters come before
    /// Trx. A null CageSessionId is allowed.
    /// </summary>
    public interface ICageMetersRepository : IBaseRepository
    {
        /// <summary>
        /// UpdateCageMeters
        /// </summary>
        /// <param name="ValueIn"></param>
        /// <param name="ValueOut"></param>
        /// <param name="CageSessionId"></param>
        /// <param name="SourceTargetId"></param>
        /// <param name="ConceptId"></param>
        /// <param name="IsoCode"></param>
        /// <param name="CageCurrencyType"></param>
        /// <param name="OperationType"></param>
        /// <param name="SessionGetMode"></param>
        /// <param name="Trx"></param>
        /// <param name="ResultMeters"></param>
        /// <param name="ResultSessionMeters"></param>
        bool UpdateCageMeters(decimal ValueIn, decimal ValueOut, long? CageSessionId,
            long SourceTargetId, long ConceptId, string IsoCode, CageCurrencyType CageCurrencyType,
            UpdateCageMetersOperationType OperationType, UpdateCageMetersgetGetSessionMode SessionGetMode,
            out decimal ResultMeters, out decimal ResultSessionMeters, SqlTransaction Trx);
    }
}
