/*
 * Walks every remaining row of a reader and builds one movement-detail entity per row. It logs the
 * error and returns false if reading fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WELVOLIA.Common;
using Bralavia.Logger;
using Bralavia.Business.Cage.Domain.Entities;
using System.Reflection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CageMovementDetailMapper : BaseMapper, Interfaces.ICageMovementDetailMapper
    {
        public bool GetCageMovementDetailsFromCageMovement(IDataReader reader, out List<CageMovementDetail> cageMovementsDetail)
        {
            // Stays null when the reader has no rows, so callers get true with a null list rather
            // than an empty one.
            cageMovementsDetail = null;
            try
            {
                // Read advances the reader itself, so the reader must be positioned before its
                // first row; rows already consumed elsewhere are skipped.
                while (reader.Read())
                {
                    if (cageMovementsDetail == null)
                    {
                        cageMovementsDetail = new List<CageMovementDetail>();
                    }

                    cageMovementsDetail.Add(new CageMovementDetail()
                    {
                        IsoCode = GetValue<String>(reader, "CMD_ISO_CODE", -1),
                        Denomination = (Currency)GetValue<decimal>(reader, "CMD_DENOMINATION", -1),
                        Quantity = GetValue<int>(reader, "CMD_QUANTITY", -1),
                        Type = (Enums.CageCurrencyType)GetValue<int>(reader, "TYPE", -1),
                        ChipId = GetValue<long>(reader, "CMD_CHIP_ID", -1),
                        CurrencyType = GetValue<int>(reader, "CMD_CAGE_CURRENCY_TYPE", -1),
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                // Rows added before a failure remain in the out list even though false is
                // returned.
                Log.Message(String.Format("Error: {0} - {1}",this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                Log.Exception(ex);
                return false;
            }
            
        }
    }
}
