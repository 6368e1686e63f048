/*
 * Maps the reader's current row to a single cage stock entity, logging and returning false if the
 * mapping throws.
 */
using System;
using System.Data;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Logger;
using System.Reflection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CageStockMapper : BaseMapper, Interfaces.ICageStockMapper
    {
        public bool MapperGetCageStock(IDataReader reader, out CageStock cageStock) 
        {
            cageStock = null;
            try
            {
                // Read is not called here, so the caller must already have positioned the reader
                // on a row. Denomination and Quantity are read as decimal, with NULL as 0, and
                // then converted to Currency.
                cageStock = new CageStock
                {
                    IsoCode = GetValue<String>(reader, "CGS_ISO_CODE", -1),
                    Denomination = (Currency)GetValue<decimal>(reader, "CGS_DENOMINATION", -1),
                    Quantity = (Currency)GetValue<decimal>(reader, "CGS_QUANTITY", -1),
                    CageCurrencyType = GetValue<Int32>(reader, "CGS_CAGE_CURRENCY_TYPE", -1)
                };
                return true;
            }
            catch (Exception ex)
            {
                Log.Message(String.Format("Error: {0} - {1}", this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                Log.Exception(ex);
                return false;
            }

        }
    }
}
