/*
 * Declares terminal lookups: the terminal type by cashier id or floor id, the terminal linked to a
 * cashier movement, and all terminals or gaming tables as DataTables. The single lookups come in
 * pairs, with and without a SqlTransaction; it extends IBaseRepository.
 */
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;
using WELVOLIA.Common;
using WELVOLIA.Common.Enums;

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface ITerminalRepository : IBaseRepository
    {
        bool GetTerminalTypeByCashierId(
            long cashierId,
            SqlTransaction trx,
            out TerminalTypes terminalType);

        /// <summary>
        /// The id parameter is named terminalCashierId here but cashierId in the overload above, so
        /// a call with named arguments must use the name that matches the overload.
        /// </summary>
        bool GetTerminalTypeByCashierId(
            long terminalCashierId,
            out TerminalTypes terminalType);

        bool GetTerminalTypeByFloorId(
            long floorId,
            SqlTransaction trx,
            out TerminalTypes terminalType);

        bool GetTerminalTypeByFloorId(
            long floorId,
            out TerminalTypes terminalType);

        bool GetTerminalByCashierMovementId(
            long cashierMovementId,
            out Terminal terminal
        );

        bool GetTerminalByCashierMovementId(
        long cashierMovementId,
        SqlTransaction trx,
        out Terminal terminal);

        bool GetAllTerminals(
            SqlTransaction trx,
            out System.Data.DataTable SoftCountTerminals);


        bool GetAllGamingTables(
            SqlTransaction trx,
            out System.Data.DataTable SoftCountGamingTables);
    }
}
