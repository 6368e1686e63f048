/*
 * Declares an empty interface that extends IBaseMapper with no members.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces
{
  public interface ICurrencyMapper : IBaseMapper
  {
  }
}
