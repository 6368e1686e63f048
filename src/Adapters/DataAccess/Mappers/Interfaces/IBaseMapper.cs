namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  /// <summary>
  /// Shared base of the mapper interfaces; it holds no members.
  /// </summary>
  public interface IBaseMapper
  {
  }
}
