/*
 * Pairs two HstInfo values, Info1 and Info2, as one row.
 */
namespace PhotoApp.Models
{
    public class HstInfoRow
    {
        public HstInfo Info1 { get; set; }

        public HstInfo Info2 { get; set; }
    }
}
