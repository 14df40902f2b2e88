/*
 * Names one property change for an item: its uid, the property name and the new value; Clone
 * copies shallowly.
 */
using System;

namespace Lib.Model
{
    public class ModifyInfo : ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }

        public string item_uid { get; set; }

        public string property_name { get; set; }

        public object property_value { get; set; }

    }
}
