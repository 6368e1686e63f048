/*
 * Copies two decimal meter values from the reader's current row into out parameters and reports
 * success.
 */
using System;
using System.Data;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CageMetersMapper : BaseMapper, Interfaces.ICageMetersMapper
    {
        public bool UpdateCageMeters(IDataReader reader, out decimal ResultMeters, out decimal ResultSessionMeters)
        {
            ResultMeters = new decimal();
            ResultSessionMeters = new decimal();
            try
            {
                // A NULL or missing column comes back as 0 from GetValue rather than throwing, so
                // this still reaches return true.
                ResultMeters = GetValue<decimal>(reader, "CM_VALUE", -1);
                ResultSessionMeters = GetValue<decimal>(reader, "CSM_VALUE", -1);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
