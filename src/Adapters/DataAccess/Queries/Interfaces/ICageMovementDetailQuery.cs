/*
 * Supplies the SQL text that reads the details of a cage movement.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  public interface ICageMovementDetailQuery : IBaseQuery
  {
    string GetSqlGetCageMovementDetailsFromCageMovement();
  }
}
