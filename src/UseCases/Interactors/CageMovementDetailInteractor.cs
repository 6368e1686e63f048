/*
 * Reads the detail rows of one cage movement through the data access manager's
 * CageMovementDetailRepository. One overload works inside a transaction the caller supplies. The
 * other opens its own DB_TRX, delegates to the first, and turns any exception into a logged false
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Database;
using Bralavia.Logger;
using WELVOLIA.Cage;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
  public class CageMovementDetailInteractor : BaseInteractor, ICageMovementDetailInteractor
  {
    public CageMovementDetailInteractor(IDataAccessManager DataAccessManager)
    {
      this.DataAccessManager = DataAccessManager;
    }

    /// <summary>
    /// Returns the repository's result unchanged; the caller owns the transaction and decides what
    /// happens to it.
    /// </summary>
    public Boolean GetCageMovementDetailsFromCageMovement(Int64 cageMovementId, SqlTransaction trx, out List<CageMovementDetail> cageMovementDetails)
    {
      return DataAccessManager.CageMovementDetailRepository.GetCageMovementDetailsFromCageMovement(cageMovementId, trx, out cageMovementDetails);
    }

    public Boolean GetCageMovementDetailsFromCageMovement(Int64 cageMovementId, out List<CageMovementDetail> cageMovementDetails)
    {
      // Cleared first so that a failure before the repository call leaves the out list null.
      cageMovementDetails = null;

      try
      {
        // The transaction exists only for this one read and is disposed when the block ends, on
        // both the true and the false path.
        using (DB_TRX _db_trx = new DB_TRX())
        {
          if (!GetCageMovementDetailsFromCageMovement(cageMovementId, _db_trx.SqlTransaction, out cageMovementDetails))
          {
            return false;
          }
        }

        return true;
      }
      catch (Exception _ex)
      {
        // The log line gives the class name, the method name and the movement id ahead of the
        // exception itself.
        Log.Message(String.Format("Error: {0} - {1} : CageMovementId: {2}", GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, cageMovementId));
        Log.Exception(_ex);
      }

      return false;
    }
  }
}
