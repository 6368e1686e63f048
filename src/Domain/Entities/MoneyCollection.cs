/*
 * A money collection record: its id, insertion, extraction and collection dates, notes, a meter
 * reading status and the initial and final meter text.
 */
using System;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class MoneyCollection
    {
        public long Id { get; set; } 
        public DateTime InsertionDate { get; set; }
        public DateTime ExtractionDate { get; set; }
        public String Notes { get; set; }
        public long StatusReading { get; set; }
        public string InitialMeter { get; set; }
        public string FinalMeter { get; set; }
        public DateTime CollectionDate { get; set; }
    }
}
