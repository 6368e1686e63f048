/*
 * A currency mapper declaring no members beyond the inherited GetValue helper.
 */
using WELVOLIA.Common;
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CurrencyMapper : BaseMapper, Interfaces.ICurrencyMapper
    {

    }
}
