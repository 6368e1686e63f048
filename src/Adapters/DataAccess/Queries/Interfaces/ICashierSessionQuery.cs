namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICashierSessionQuery : IBaseQuery
  {
    /// <summary>
    /// Get the cage session
    /// </summary>
    string GetSqlCashierSession();

    /// <summary>
    /// Get the cashier session id
    /// </summary>
    string GetCashierSessionId();
  }
}
