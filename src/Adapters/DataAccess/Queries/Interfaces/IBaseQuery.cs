namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
  /// <summary>
  /// Shared base of the query interfaces; it holds no members.
  /// </summary>
  public interface IBaseQuery
  {
  }
}
