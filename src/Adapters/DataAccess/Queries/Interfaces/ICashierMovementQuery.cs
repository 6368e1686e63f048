/*
 * Supplies SQL text for reading cashier movements.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICashierMovementQuery : IBaseQuery
  {
    string GetSqlGet();

    string GetSqlGetPartialInfoCashierMovementByCageMovementId();
  }
}
