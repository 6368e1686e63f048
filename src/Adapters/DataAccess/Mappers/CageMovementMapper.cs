/*
 * Builds cage movement entities in two ways: from a bare operation type id, naming it through a
 * fixed switch, or from the current row of a reader by copying each CGM_ column into a property.
 * The reader path does not call Read, so the caller must already have positioned the reader on a
 * row. Errors in the reader path are logged and reported as false.
 */
using System;
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants.Legacy;
using Cages = Bralavia.Constants.Legacy.Cages;
using Bralavia.Enums;
using Bralavia.Logger;
using System.Reflection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CageMovementMapper : BaseMapper, Interfaces.ICageMovementMapper
    {
        /// <summary>
        /// Id keeps the raw operation type id. Name comes from GetOperationTypeName, so any id
        /// outside its four cases gets an empty name.
        /// </summary>
        public CageMovement MapperGetCageMovementFromMoneyCollection(long operationTypeId)
        {
            CageMovement cageMovement = new CageMovement
            {
                Id = operationTypeId,
                Name = GetOperationTypeName((CASHIER_MOVEMENT)operationTypeId),
            };

            return cageMovement;
        }
        public bool MapperGetCageMovement(IDataReader reader, out CageMovement cageMovement)
        {
            cageMovement = null;
            try
            {
                // The object initializer runs fully before assigning, so if anything inside it
                // throws, cageMovement stays null. Nullable targets such as TerminalCageID keep
                // NULL as null, while non-nullable ones such as TerminalCashierID turn NULL into
                // 0. NewCollectionMode re-reads CGM_STATUS and is true when it reads 0, which
                // includes a NULL status.
                cageMovement = new CageMovement()
                {
                    Id = GetValue<long>(reader, "CGM_MOVEMENT_ID", -1),
                    TerminalCageID = GetValue<long?>(reader, "CGM_TERMINAL_CAGE_ID", -1),
                    TerminalCashierID = GetValue<int>(reader, "CGM_TERMINAL_CASHIER_ID", -1),
                    UserCageID = GetValue<string>(reader, "CGM_USER_CAGE_ID", -1),
                    UserCashierID = GetValue<int>(reader, "CGM_USER_CASHIER_ID", -1),
                    OperationType = (Cages.CageOperationType)GetValue<int>(reader, "CGM_TYPE", -1),
                    MovementDatetime = GetValue<DateTime>(reader, "CGM_MOVEMENT_DATETIME", -1),
                    Status = (Cages.CageStatus)GetValue<int>(reader, "CGM_STATUS", -1),
                    CashierSessionId = GetValue<long>(reader, "CGM_CASHIER_SESSION_ID", -1),
                    CustomUserId = GetValue<long?>(reader, "CGM_SOURCE_TARGET_ID", -1),
                    CageSessionId = GetValue<long>(reader, "CGM_CAGE_SESSION_ID", -1),
                    TargetType = GetValue<int?>(reader, "CGM_TARGET_TYPE", -1),
                    GamingTableId = GetValue<int?>(reader, "CGM_GAMING_TABLE_ID",-1),
                    GamingTableVisits = GetValue<decimal?>(reader, "CGM_GAMING_TABLE_VISITS", -1),
                    MoneyCollectionId = GetValue<long>(reader, "CGM_MC_COLLECTION_ID",-1),
                    UserCageIDLastModification = GetValue<int>(reader, "CGM_CANCELLATION_USER_ID", -1),
                    MovementDatetimeLastModification = GetValue<DateTime?>(reader, "CGM_CANCELLATION_DATETIME", -1),
                    CageSessionStatus = (CASHIER_SESSION_STATUS)GetValue<int>(reader, "CGM_CAGE_SESSION_STATUS", -1),
                    NewCollectionMode = (GetValue<int>(reader, "CGM_STATUS", -1) == 0)
                };
                return true;
            }
            catch (Exception ex)
            {
                // Logs the mapper's type name and the method name before the exception, so the
                // failing mapper can be found in the log.
                Log.Message(String.Format("Error: {0} - {1}", this.GetType().Name, MethodBase.GetCurrentMethod().Name)); 
                Log.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps four cashier movement types to fixed key strings and everything else to an empty
        /// string. For example, COLLECT_DROPBOX_TERMINAL gives "collect_dropbox_terminal".
        /// </summary>
        private String GetOperationTypeName(CASHIER_MOVEMENT operationTypeId)
        {
            string message;
            switch (operationTypeId)
            {
                case CASHIER_MOVEMENT.CASHIER_MOVEMENT_TERMINAL_REFILL_HOPPER:
                    message = "Terminal_Refill_hopper";
                    break;
                case CASHIER_MOVEMENT.BILL_COLLECTION_TERMINAL:
                    message = "Sub_withdrawMoney_from_terminal";
                    break;
                case CASHIER_MOVEMENT.COLLECT_DROPBOX_TERMINAL:
                    message = "collect_dropbox_terminal";
                    break;
                case CASHIER_MOVEMENT.COLLECT_OPERATIONAL_DEPOSITS:
                    message = "operational_deposits_terminal";
                    break;
                default:
                    message = "";
                    break;
            }

            return message;
        }
    }
}
