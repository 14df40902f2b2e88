/*
 * Groups a number, a list of image strings, a quantity and one image path.
 */
using System.Collections.Generic;




namespace PhotoApp.Models
{
    public class PrintRequest
    {
        public int Number { get; set; }

        public List<string> Images { get; set; }

        public int quantity { get; set; }

        public string imagePath { get; set; }
    }
}
