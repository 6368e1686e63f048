/*
 * Loads the detail rows of one cage movement by running the injected query text with the movement
 * id on the caller's transaction and letting the injected mapper build the list from the reader.
 * It returns true only when the mapper succeeds; a mapper failure or any exception returns false,
 * and exceptions are logged with the movement id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CageMovementDetailRepository : BaseRepository, ICageMovementDetailRepository
    {
        #region Properties
        private ICageMovementDetailQuery Queries { get; }

        private ICageMovementDetailMapper Mappers { get; }
        #endregion

        #region Constructors

        public CageMovementDetailRepository(ICageMovementDetailQuery queries, ICageMovementDetailMapper mappers)
        {
            this.Queries = queries;
            this.Mappers = mappers;
        }
        #endregion

        #region Methods
        public bool GetCageMovementDetailsFromCageMovement(long cageMovementId, SqlTransaction trx, out List<CageMovementDetail> cageMovementDetails)
        {
            // Starts as null, so callers see null on failure unless the mapper assigned the list
            // before failing.
            cageMovementDetails = null;
            try
            {
                // CommandType is left at its Text default, so the query string runs as SQL text
                // rather than as a procedure name.
                using (SqlCommand _cmd = new SqlCommand(Queries.GetSqlGetCageMovementDetailsFromCageMovement(), trx.Connection, trx))
                {
                    _cmd.Parameters.Add("@pCageMovementId", SqlDbType.BigInt).Value = cageMovementId;

                    using (SqlDataReader _reader = _cmd.ExecuteReader())
                    {
                        if (!Mappers.GetCageMovementDetailsFromCageMovement(_reader, out cageMovementDetails))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Message(String.Format("Error: {0} - {1} : CageMovementId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, cageMovementId));
                Log.Exception(ex);
            }

            return false;
        }
        #endregion
    }
}
