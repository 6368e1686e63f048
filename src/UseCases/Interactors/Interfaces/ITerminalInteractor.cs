#region Using

using System.Data.SqlClient;

using WELVOLIA.Common;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// Floor ids here are long, while IMoneyCollectionQuery takes floorId as a string.
    /// </summary>
    public interface ITerminalInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetTerminalTypeByCashierId
        /// </summary>
        /// <param name="terminalCashierId"></param>
        /// <param name="terminalType"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetTerminalTypeByCashierId(long terminalCashierId, SqlTransaction trx, out TerminalTypes terminalType);

        /// <summary>
        /// GetTerminalTypeByCashierId
        /// </summary>
        /// <param name="terminalCashierId"></param>
        /// <param name="terminalType"></param>
        /// <returns></returns>
        bool GetTerminalTypeByCashierId(long terminalCashierId, out TerminalTypes terminalType);

        /// <summary>
        /// GetTerminalTypeByFloorId
        /// </summary>
        /// <param name="floorId"></param>
        /// <param name="terminalType"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetTerminalTypeByFloorId(long floorId, SqlTransaction trx, out TerminalTypes terminalType);

        /// <summary>
        /// GetTerminalTypeByFloorId
        /// </summary>
        /// <param name="floorId"></param>
        /// <param name="terminalType"></param>
        /// <returns></returns>
        bool GetTerminalTypeByFloorId(long floorId, out TerminalTypes terminalType);
    }
}
