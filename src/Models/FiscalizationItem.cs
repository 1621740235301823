/*
 * One order line's receipt values; Amount is price times quantity less the discount, e.g. 50 × 2 −
 * 5 = 95.
 */
namespace Plugin.SailPlay.App.Models
{
    public class FiscalizationItem
    {
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public decimal Discount { get; set; }
        public decimal? VatPercent { get; set; }
        public decimal Amount => Price * Quantity - Discount;
    }
}
