/*
 * Maps the current reader row of CE_ columns into one currency exchange entity; the alias on this
 * line makes CurrencyExchange mean the domain entity type. Commission amounts are nullable
 * Currency values. Failures are logged and reported as false.
 */
using CurrencyExchange = Bralavia.Business.Cage.Domain.Entities.CurrencyExchange;
using System;
using System.Data;
using System.Xml;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Logger;
using System.Reflection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CurrencyExchangeMapper : BaseMapper, Interfaces.ICurrencyExchangeMapper
    {
        public bool MapperGetCurrencyExchange(IDataReader reader, out CurrencyExchange currencyExchange)
        {
            // Left null on failure, because the initializer assigns only once all fields are read.
            currencyExchange = null;
            try
            {
                // Change has no null form, so a NULL rate becomes 0. The four commission fields
                // use the read-twice pattern and keep NULL as null. NumDecimals stays nullable,
                // while FormattedDecimals turns NULL into 0. LanguageResources and Configuration
                // are cast straight from the column value to XmlDocument, so they are null when
                // the column is NULL or holds anything other than an XmlDocument.
                currencyExchange = new CurrencyExchange
                {
                    Type = GetValue<int>(reader, "CE_TYPE", -1),
                    CurrencyIsoCode =  GetValue<String>(reader, "CE_CURRENCY_ISO_CODE", -1),
                    Description =  GetValue<String>(reader, "CE_DESCRIPTION", -1),
                    Change = GetValue<decimal>(reader, "CE_CHANGE", -1),
                    VariableCommission = (GetValue<decimal?>(reader, "CE_VARIABLE_COMMISSION", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CE_VARIABLE_COMMISSION", -1)),
                    FixedCommission = (GetValue<decimal?>(reader, "CE_FIXED_COMMISSION", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CE_FIXED_COMMISSION", -1)),
                    VariableNr2 = (GetValue<decimal?>(reader, "CE_VARIABLE_NR2", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CE_VARIABLE_NR2", -1)),
                    FixedNr2 = (GetValue<decimal?>(reader, "CE_FIXED_NR2", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CE_FIXED_NR2", -1)),
                    Status = GetValue<bool>(reader, "CE_STATUS", -1),
                    NumDecimals = GetValue<int?>(reader, "CE_NUM_DECIMALS", -1),
                    FormattedDecimals = GetValue<int>(reader, "CE_FORMATTED_DECIMALS", -1),
                    LanguageResources = GetValue<XmlDocument>(reader, "CE_LANGUAGE_RESOURCES", -1),
                    CurrencyOrder = GetValue<long?>(reader, "CE_CURRENCY_ORDER", -1),
                    Configuration = GetValue<XmlDocument>(reader, "CE_CONFIGURATION", -1),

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
