/*
 * A public-field record naming one soft-count row: stacker, terminal, collection, import index and
 * ISO code.
 */
using Bralavia.Constants.Legacy;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class SOFT_COUNT_DATA_DETAIL
    {
        public long StackerId;
        public int TerminalId;
        public long CollectionId;
        public int ImportIndex;
        public string IsoCode;
    }
}
