/*
 * Supplies SQL text for cashier movement details, including partial info.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICashierMovementDetailQuery : IBaseQuery
  {
    string GetSqlGet();

    string GetSqlGetPartialInfoCashierMovementByCageMovementId();
  }
}
