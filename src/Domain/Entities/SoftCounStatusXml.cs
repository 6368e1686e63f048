/*
 * Pairs a soft-count status with its XML text; the XML starts null until set.
 */
using Bralavia.Constants.Legacy;
using FileCollection = Bralavia.Constants.Legacy.FileCollection;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class SoftCounStatusXml
    {
        public FileCollection.SoftCountStatus Status { get; set; }
        public string XML { get; set; }
    }
}
