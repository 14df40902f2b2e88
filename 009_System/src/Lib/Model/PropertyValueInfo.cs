/*
 * A flat list that get_instance reads as alternating property names and values.
 */
using System.Collections.Generic;

namespace Lib.Model
{
    public class PropertyValueInfo
    {
        public List<string> value { get; set; }
    }
}
