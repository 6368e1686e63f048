/*
 * Runs the cage meter update as a stored procedure on the caller's transaction, taking the
 * procedure name from the injected query object, and passes the first result row to the injected
 * mapper to read back the meter totals. It returns true only when a row comes back and the mapper
 * accepts it; an empty result, a mapper failure or any exception gives false, and exceptions are
 * logged with the session id. The caller owns the transaction and its connection and decides
 * whether to commit.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy.CageMeters;
using Bralavia.Enums;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CageMetersRepository : BaseRepository, ICageMetersRepository
    {
        #region Properties
        private ICageMetersQuery Queries { get; }

        private ICageMetersMapper Mappers { get; }
        #endregion

        #region Constructors
        public CageMetersRepository(ICageMetersQuery queries, ICageMetersMapper mappers)
        {
            this.Queries = queries;
            this.Mappers = mappers;
        }
        #endregion

        #region Methods
        public bool UpdateCageMeters(decimal ValueIn, decimal ValueOut, long? CageSessionId, long SourceTargetId, long ConceptId, string IsoCode, CageCurrencyType CageCurrencyType, UpdateCageMetersOperationType OperationType, UpdateCageMetersgetGetSessionMode SessionGetMode, out decimal ResultMeters, out decimal ResultSessionMeters, SqlTransaction Trx)
        {
            // Out parameters must be set before any return; zeroing them first means the failure
            // paths yield 0 unless the mapper has already written them.
            ResultMeters = 0;
            ResultSessionMeters = 0;
            try
            {
                using (SqlCommand _cmd = new SqlCommand(Queries.UpdateCageMeters(), Trx.Connection, Trx))
                {
                    _cmd.CommandType = CommandType.StoredProcedure;
                    _cmd.Parameters.Add("@pValueIn", SqlDbType.Money).Value = ValueIn;
                    _cmd.Parameters.Add("@pValueOut", SqlDbType.Money).Value = ValueOut;
                    // A null session id is sent as DBNull, because ADO.NET treats a parameter
                    // whose Value is null as not supplied; DBNull reaches the procedure as SQL
                    // NULL.
                    if (!CageSessionId.HasValue)
                    {
                        _cmd.Parameters.Add("@pSessionId", SqlDbType.BigInt).Value = DBNull.Value;
                    }
                    else
                    {
                        _cmd.Parameters.Add("@pSessionId", SqlDbType.BigInt).Value = CageSessionId;
                    }

                    _cmd.Parameters.Add("@pConceptId", SqlDbType.BigInt).Value = ConceptId;
                    // Parameters bind by name, so this string must match the procedure's
                    // declaration exactly as spelled.
                    _cmd.Parameters.Add("@pSourceTagetId", SqlDbType.BigInt).Value = SourceTargetId;
                    _cmd.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).Value = IsoCode;
                    _cmd.Parameters.Add("@pCageCurrencyType", SqlDbType.Int).Value = CageCurrencyType;
                    _cmd.Parameters.Add("@pOperation", SqlDbType.Int).Value = OperationType;
                    _cmd.Parameters.Add("@pSessionGetMode", SqlDbType.Int).Value = SessionGetMode;
                    using (SqlDataReader _reader = _cmd.ExecuteReader())
                    {
                        // Only the first row is read; any further rows or result sets are ignored.
                        if (_reader.Read())
                        {
                            if (Mappers.UpdateCageMeters(_reader, out ResultMeters, out ResultSessionMeters))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message(String.Format("Error: {0} - {1} : CageSessionId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, CageSessionId));
                Log.Exception(ex);
            }

            return false;
        }
        #endregion
    }
}
