/*
 * A venue with an id, a name and an external id, shown as text as the external id and then the
 * name.
 */
namespace Bralavia.Business.Cage.Domain.Entities
{
    public class Venue
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string ExternalId { get; set; }

        /// <summary>
        /// String concatenation treats null as empty, so ExternalId null and Name "North" yields "
        /// North" with a leading space.
        /// </summary>
        public override string ToString()
        {
            return ExternalId + " " + Name;
        }
    }
}
