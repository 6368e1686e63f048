/*
 * A terminal's id, name and floor id, plus its terminal type, collection type and protocol type
 * from the Bralavia enums.
 */
using Bralavia.Enums;
using Bralavia.Enums.TerminalConfiguration.Entities;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class Terminal
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string FloorId { get; set; }

        public TerminalTypes Type { get; set; }

        public CollectionType CollectionType { get; set; }

        public TerminalProtocolType TerminalProtocolType { get; set; }
    }
}
