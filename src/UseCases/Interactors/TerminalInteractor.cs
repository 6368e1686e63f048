/*
 * Looks up a terminal type by cashier terminal id or by floor id through the terminal repository
 * of the data access manager. Each lookup has two overloads, one that runs inside a caller's
 * SqlTransaction and one without. The bool result and the out terminal type pass through from the
 * repository unchanged.
 */
using System.Data.SqlClient;
using WELVOLIA.Common;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class TerminalInteractor : BaseInteractor, ITerminalInteractor
    {
        /// <summary>
        /// The manager is stored in the base class property, and every method reads it, so a null
        /// manager fails on the first lookup.
        /// </summary>
        public TerminalInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        public bool GetTerminalTypeByCashierId(long terminalCashierId, SqlTransaction trx, out TerminalTypes terminalType)
        {
            return DataAccessManager.TerminalRepository.GetTerminalTypeByCashierId(terminalCashierId, trx, out terminalType);
        }

        /// <summary>
        /// Use this form when no transaction is open, so the lookup does not join the caller's
        /// transaction.
        /// </summary>
        public bool GetTerminalTypeByCashierId(long terminalCashierId, out TerminalTypes terminalType)
        {
            return DataAccessManager.TerminalRepository.GetTerminalTypeByCashierId(terminalCashierId, out terminalType);
        }

        public bool GetTerminalTypeByFloorId(long floorId, SqlTransaction trx, out TerminalTypes terminalType)
        {
            return DataAccessManager.TerminalRepository.GetTerminalTypeByFloorId(floorId, trx, out terminalType);
        }

        public bool GetTerminalTypeByFloorId(long floorId, out TerminalTypes terminalType)
        {
            return DataAccessManager.TerminalRepository.GetTerminalTypeByFloorId(floorId, out terminalType);
        }
    }
}
