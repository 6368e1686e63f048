/*
 * Builds SQL Server query text for the cage's currency and chip denominations, adding WHERE
 * clauses according to the denomination display mode, the operation type, the TITO flag and an
 * optional ISO code. The union method appends the currency select, then a UNION, then the chip
 * select. Only the chip select ends with ORDER BY, so that sort applies to the combined result,
 * and the currency select has to come first. Every value reaches the SQL as a named parameter that
 * the caller must bind. Nothing is kept between calls, because each method builds its own
 * StringBuilder. A separate method reads a cage structure function keyed by collection type.
 */
using System;
using System.Linq;
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Cages = Bralavia.Constants.Legacy.Cages;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    /// <summary>
    /// The class holds no fields, so its methods can be called in any order and each returns fresh
    /// text.
    /// </summary>
    public class CurrencyQuery : BaseQuery, ICurrencyQuery
    {
        /// <summary>
        /// Return SQL queries to get all denominations
        /// </summary>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="IsTitoMode"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        public String GetSqlGetCurrencyDataCurrenciesUnionChips(Cages.ShowDenominationsMode showDenominations, Cages.CageOperationType operationType, Boolean IsTitoMode, String isoCode = "")
        {
            StringBuilder _sb;

            _sb = new StringBuilder();

            // The currency text already ends in a newline from AppendLine, so Append here still
            // leaves UNION on its own line.
            _sb.Append(GetSqlGetCurrencyDataCurrencies(showDenominations, operationType, IsTitoMode, isoCode));
            // UNION, not UNION ALL, drops rows that are identical in every column. It needs both
            // selects to list the same ten columns in the same order, which they do, from ISO_CODE
            // to N. The result's column names come from the first select.
            _sb.AppendLine(" UNION ");
            // The chip select brings the ORDER BY on N, ISO_CODE, TYPE, CHIP_SET_ID, DENOMINATION
            // and CHIP_ID, which sorts the merged rows. Those names resolve because the currency
            // select uses the same aliases.
            _sb.Append(GetSqlGetCurrencyDataChips(showDenominations, operationType, isoCode));

            return _sb.ToString();
        }

        /// <summary>
        /// Return SQL queries to get all currencies
        /// </summary>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="IsTitoMode"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        public String GetSqlGetCurrencyDataCurrencies(Cages.ShowDenominationsMode showDenominations, Cages.CageOperationType operationType, Boolean IsTitoMode, String isoCode = "")
        {
            StringBuilder _sb;
            _sb = new StringBuilder();

            #region Query Currencies

            _sb.AppendLine("    SELECT   CGC_ISO_CODE                                                                                   AS ISO_CODE        ");
            _sb.AppendLine("           , CGC_DENOMINATION                                                                               AS DENOMINATION    ");
            // Negative denominations get TYPE 99 whatever their currency type, and a NULL type on
            // a zero or positive denomination becomes 0. Example: denomination -2 gives 99, and
            // denomination 20 with a NULL type gives 0.
            _sb.AppendLine("           , CASE WHEN CGC_DENOMINATION >= 0 THEN ISNULL(CGC_CAGE_CURRENCY_TYPE,0) ELSE 99 END              AS TYPE            ");
            // These empty strings fill the chip-only columns so the column list lines up with the
            // chip select for the UNION.
            _sb.AppendLine("           , ''                                                                                             AS COLOR           ");
            _sb.AppendLine("           , ''                                                                                             AS CHIP_SET_NAME   ");
            _sb.AppendLine("           , ''                                                                                             AS NAME            ");
            _sb.AppendLine("           , ''                                                                                             AS DRAWING         ");
            _sb.AppendLine("           , ''                                                                                             AS CHIP_ID         ");
            _sb.AppendLine("           , ''                                                                                             AS CHIP_SET_ID     ");            
            // N is the first sort key. An exchange row's currency order wins; without one, the
            // default currency gets 0 and any other currency gets 99999999. Example: the default
            // ISO code with no exchange row sorts at 0, and a foreign code with no row sorts at
            // 99999999.
            _sb.AppendLine("           , ISNULL(CE_CURRENCY_ORDER, CASE WHEN CGC_ISO_CODE = @pDefaultIsoCode THEN 0 ELSE 99999999 END)  AS N               ");
            _sb.AppendLine("      FROM   CAGE_CURRENCIES                                                                                                   ");
            // The CE_TYPE = 0 test sits in the join rather than the WHERE, so currencies without a
            // matching exchange row are kept with NULL exchange columns instead of being dropped.
            _sb.AppendLine(" LEFT JOIN   CURRENCY_EXCHANGE ON CE_CURRENCY_ISO_CODE = CGC_ISO_CODE AND CE_TYPE = 0                                          ");
            _sb.AppendLine("     WHERE   CGC_CAGE_VISIBLE = 1                                                                                              ");

            // A null or empty isoCode adds no filter, so every visible currency is returned.
            if (!String.IsNullOrEmpty(isoCode))
            {
                _sb.AppendLine("       AND   CGC_ISO_CODE = @pIsoCode                         ");
            }

            // Outside TITO mode the ticket denomination is removed; in TITO mode ticket rows stay.
            if (!IsTitoMode)
            {
                _sb.AppendLine("       AND   CGC_DENOMINATION <> @pCageTicketCode      ");
            }

            // Equals is an exact match, so a value that combines this flag with others falls to
            // the else branch.
            if (operationType.Equals(Cages.CageOperationType.FromTerminal_ToGamingTables))
            {
                _sb.AppendLine("       AND   CGC_DENOMINATION <> @pCageBankCardCode   ");
                _sb.AppendLine("       AND   CGC_DENOMINATION <> @pCageCheckCode      ");
                _sb.AppendLine("       AND   CGC_DENOMINATION <> @pCageCard2GoCode    ");
            }
            else
            {
                // Any other display mode adds no denomination filter here, so every visible
                // denomination that passed the filters above remains.
                if (showDenominations.Equals(Cages.ShowDenominationsMode.AllDenominations) ||
                    showDenominations.Equals(Cages.ShowDenominationsMode.OnlyAllowedDenominations))
                {
                    // Sessión + Denominaciones permitidas/Todas
                    if (operationType.Equals(Cages.CageOperationType.FromTerminal_ToCashier_Session))
                    {
                        // The parentheses keep the default-currency ticket row under the
                        // visibility, ISO code and ticket filters above.
                        _sb.AppendLine("       AND ( CGC_DENOMINATION IN (@pCageCoinsCode, @pCageBankCardCode, @pCageCheckCode, @pCageCard2GoCode)            ");
                        _sb.AppendLine("        OR   CGC_DENOMINATION = @pCageTicketCode AND CGC_ISO_CODE = @pDefaultIsoCode )                                ");
                    }
                    else
                    {
                        // Denominaciones permitidas/Todas
                        _sb.AppendLine("       AND   CGC_DENOMINATION = @pCageCoinsCode      ");
                    }
                }
            }

            // Se excluyen Fichas
            // Si queremos incluir creditos debemos enviar la operacion oportuna e incluiremos cuenta de creditos.
            if (showDenominations != Cages.ShowDenominationsMode.OnlyChipsDenominations
                && ((operationType & (Cages.CageOperationType.FromCashier_ToCashier |
                      Cages.CageOperationType.FromCashier_ToGamingTables |
                      Cages.CageOperationType.FromTerminal_ToCashier)) != 0))
            {
                // This OR sits beside every earlier AND, so the group repeats the visibility, ISO
                // code and ticket filters that these negative rows must also pass.
                _sb.AppendLine("        OR   (CGC_ISO_CODE = @pDefaultIsoCode                            ");
                // The OR adds back only default-currency rows below zero. Rows of other currencies
                // still have to pass the main filter.
                _sb.AppendLine("       AND   CGC_DENOMINATION < 0                                        ");
                _sb.AppendLine("       AND   CGC_CAGE_VISIBLE = 1                                        ");
                if (!String.IsNullOrEmpty(isoCode))
                {
                    _sb.AppendLine("       AND   CGC_ISO_CODE = @pIsoCode                                    ");
                }
                if (!IsTitoMode)
                {
                    _sb.AppendLine("       AND   CGC_DENOMINATION <> @pCageTicketCode                        ");
                }
                // The credit-line code is left out of this group, so it appears only when the main
                // filter already admits it.
                _sb.AppendLine("       AND   CGC_DENOMINATION <> @pCageCreditLines )                     ");
            }

            #endregion

            // The text ends without ORDER BY, so on its own its rows come back in no set order. In
            // the union, the chip select supplies the sort.
            return _sb.ToString();
        }

        /// <summary>
        /// Return SQL queries to get all chips
        /// </summary>
        /// <param name="showDenominations"></param>
        /// <param name="operationType"></param>
        /// <param name="isoCode"></param>
        /// <returns></returns>
        public String GetSqlGetCurrencyDataChips(Cages.ShowDenominationsMode showDenominations, Cages.CageOperationType operationType, String isoCode = "")
        {
            StringBuilder _sb;
            _sb = new StringBuilder();

            #region Query Chips

            // ISO code and type come from the chip set, not the chip. The CHIPS join requires both
            // to match the set anyway.
            _sb.AppendLine("    SELECT   CHS_ISO_CODE                                                                                      AS ISO_CODE        ");
            _sb.AppendLine("           , CH_DENOMINATION                                                                                   AS DENOMINATION    ");
            _sb.AppendLine("           , ISNULL(CHS_CHIP_TYPE,0)                                                                           AS TYPE            ");
            _sb.AppendLine("           , ISNULL(CH_COLOR, 0)                                                                               AS COLOR           ");
            _sb.AppendLine("           , ISNULL(CHS_NAME, '')                                                                              AS CHIP_SET_NAME   ");
            _sb.AppendLine("           , ISNULL(CH_NAME, '')                                                                               AS NAME            ");
            _sb.AppendLine("           , ISNULL(CH_DRAWING, '')                                                                            AS DRAWING         ");
            _sb.AppendLine("           , CH_CHIP_ID                                                                                        AS CHIP_ID         ");
            _sb.AppendLine("           , ISNULL(CHS_CHIP_SET_ID, 0)                                                                        AS CHIP_SET_ID     ");
            _sb.AppendLine("           , ISNULL(CE_CURRENCY_ORDER, CASE WHEN CHS_ISO_CODE = @pDefaultIsoCode THEN 0 ELSE 99999999 END)     AS N               ");
            _sb.AppendLine("      FROM   CHIPS_SETS                                                                                                           ");
            // Both joins are LEFT. A set with no chips, or whose chips differ in ISO code or type,
            // still yields a row with NULL chip columns: NAME and DRAWING become empty strings,
            // COLOR becomes 0, and CHIP_ID and DENOMINATION stay NULL.
            _sb.AppendLine(" LEFT JOIN   CHIPS_SETS_CHIPS ON CSC_SET_ID = CHS_CHIP_SET_ID                                                                     ");
            _sb.AppendLine(" LEFT JOIN   CHIPS ON CH_CHIP_ID = CSC_CHIP_ID                                                                                    ");
            _sb.AppendLine("       AND   CH_ISO_CODE = CHS_ISO_CODE                                                                                           ");
            _sb.AppendLine("       AND   CH_CHIP_TYPE = CHS_CHIP_TYPE                                                                                         ");
            _sb.AppendLine(" LEFT JOIN   CURRENCY_EXCHANGE ON CE_CURRENCY_ISO_CODE = CHS_ISO_CODE AND CE_TYPE = 0                                             ");
            // 1 = 1 lets each optional filter below start with AND, whether or not another filter
            // came before it.
            _sb.AppendLine("     WHERE   1 = 1                                                                                                                ");

            if (!String.IsNullOrEmpty(isoCode))
            {
                _sb.AppendLine("       AND   CHS_ISO_CODE = @pIsoCode        ");
            }

            // FromTerminal_ToGamingTables, matched exactly, gets no filter beyond the ISO code.
            // Every set row is returned, including sets without chips.
            if (!operationType.Equals(Cages.CageOperationType.FromTerminal_ToGamingTables))
            {
                // All mode returns one chip per ISO code and chip type rather than every chip. The
                // IN test also drops set rows without chips, since a NULL chip id never matches.
                if (showDenominations.Equals(Cages.ShowDenominationsMode.AllDenominations))
                {
                    _sb.AppendLine("       AND ( CH_CHIP_ID IN (     SELECT   MIN(B.CH_CHIP_ID)                                                                                        ");
                    _sb.AppendLine("                                   FROM   CHIPS AS B                                                                                               ");
                    _sb.AppendLine("                             INNER JOIN   CHIPS_SETS_CHIPS AS J ON B.CH_CHIP_ID= J.CSC_CHIP_ID                                                     ");
                    // Subquery H finds, per ISO code and chip type, the lowest denomination among
                    // chips in allowed sets that are worth at least 1 or carry the chips-colour
                    // ISO code.
                    _sb.AppendLine("                             INNER JOIN (     SELECT   MIN(C.CH_DENOMINATION) AS DENOMINATION, C.CH_ISO_CODE, C.CH_CHIP_TYPE                       ");
                    _sb.AppendLine("                                                FROM   CHIPS AS C                                                                                  ");
                    _sb.AppendLine("                                          INNER JOIN   CHIPS_SETS_CHIPS AS D ON C.CH_CHIP_ID= D.CSC_CHIP_ID                                        ");
                    _sb.AppendLine("                                          INNER JOIN   CHIPS_SETS AS E ON E.CHS_CHIP_SET_ID = D.CSC_SET_ID                                         ");
                    _sb.AppendLine("                                               WHERE   (C.CH_DENOMINATION >= 1 OR C.CH_ISO_CODE = @pCageChipsColorCode)                            ");
                    _sb.AppendLine("                                                 AND   E.CHS_ALLOWED = 1                                                                           ");
                    _sb.AppendLine("                                            GROUP BY   C.CH_ISO_CODE, C.CH_CHIP_TYPE ) AS H                                                        ");
                    // B is not limited to allowed sets, so the smallest chip id with H's
                    // denomination is taken across any set. Example: one ISO and type with
                    // denominations 1 (ids 7 and 9), 5 and 100 in allowed sets gives denomination
                    // 1 and chip 7.
                    _sb.AppendLine("                                     ON   H.CH_ISO_CODE = B.CH_ISO_CODE AND H.CH_CHIP_TYPE = B.CH_CHIP_TYPE AND H.DENOMINATION = B.CH_DENOMINATION ");
                    _sb.AppendLine("                               GROUP BY   B.CH_ISO_CODE, B.CH_CHIP_TYPE, B.CH_DENOMINATION                                                         ");
                    _sb.AppendLine("        ) )                                                                                                                                        ");
                }
                else
                {
                    // Solo fichas tienen en cuenta CHS_ALLOWED
                    if (!operationType.Equals(Cages.CageOperationType.FromTerminal_ToCashier_Session))
                    {
                        // Both flags must be 1, so disallowed sets or chips are dropped. Set rows
                        // without chips are dropped too, since a NULL CH_ALLOWED fails the test.
                        // FromTerminal_ToCashier_Session gets no allowed check in these modes.
                        _sb.AppendLine("       AND   CHS_ALLOWED = 1                                    ");
                        _sb.AppendLine("       AND   CH_ALLOWED = 1                                     ");
                    }
                }
            }

            // This ORDER BY uses only output aliases, so when the text follows the currency select
            // through UNION it sorts the whole result. DENOMINATION descends, so larger values
            // come first within a set.
            _sb.AppendLine("  ORDER BY N ASC, ISO_CODE ASC, TYPE ASC, CHIP_SET_ID ASC, DENOMINATION DESC, CHIP_ID ASC ");

            #endregion

            return _sb.ToString();
        }

        public String GetSqlDefaultCurrenciesStruct()
        {
            StringBuilder _str_sql;

            _str_sql = new StringBuilder();

            // Append adds no newline, so the trailing spaces are what keep the FROM clause apart
            // from the select list.
            _str_sql.Append("SELECT  *                                             ");
            _str_sql.Append("  FROM fn_cage_structure_currencies (@pCollectionType)");

            return _str_sql.ToString();
        }
    }
}
