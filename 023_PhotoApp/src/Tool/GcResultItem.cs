/*
 * Holds one result image URL and its integer Audit value.
 */
using PhotoApp.Tool;
using Newtonsoft.Json;

namespace PhotoApp.Tool
{
    public class GcResultItem
    {
        public string ImageUrl { get; set; }

        public int Audit { get; set; }
    }
}
