namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    /// <summary>
    /// Each member returns SQL text without inputs; any filter values are bound by the caller as
    /// parameters.
    /// </summary>
    public interface ITerminalQuery : IBaseQuery
    {
        /// <summary>
        /// GetSqlGetTerminalTypeByCashierId
        /// </summary>
        /// <returns></returns>
        string GetSqlGetTerminalTypeByCashierId();

        /// <summary>
        /// GetSqlGetTerminalTypeByFloorId
        /// </summary>
        /// <returns></returns>
        string GetSqlGetTerminalTypeByFloorId();

        /// <summary>
        /// GetTerminalByCashierMovementId
        /// </summary>
        /// <returns></returns>
        string GetTerminalByCashierMovementId();

        /// <summary>
        /// GetAllTerminalsQuery
        /// </summary>
        /// <returns></returns>
        string GetAllTerminalsQuery();

        /// <summary>
        /// GetAllGamingTablesQuery
        /// </summary>
        /// <returns></returns>
        string GetAllGamingTablesQuery();
    }
}
