/*
 * Groups one instance each of session, cage and cashier movement, venue, terminal, user and money
 * collection; all start null and nothing here links them.
 */
using Bralavia.Business.Cage.Domain.Entities;

namespace Bralavia.Business.Cage.Domain.Dtos
{
    public class InfoDto
    {
        public CashierSession CashierSession { get; set; }
        public CageMovement CageMovement { get; set; }
        public CashierMovement CashierMovement { get; set; }
        public Venue Venue { get; set; }
        public Terminal Terminal { get; set; }
        public User User { get; set; }
        public MoneyCollection MoneyCollection { get; set; }
    }
}
