/*
 * Describes one pho_type entry with a name, a count text and a DelVisible visibility; only
 * Cat2Count passes its name to the base cc method when set.
 */
using System.Windows.Controls;


namespace PhotoApp.Models
{
    public class PhoTypeInfo : ModelBase
    {
        public pho_type PhoType { get; set; }

        public string PhoTypeName { get; set; }

        public string Cat2Count { get { return _Cat2Count; } set {
                _Cat2Count = value;

                cc(nameof(Cat2Count));
            } }

        /// <summary>
        /// The count text starts as "0" until it is set.
        /// </summary>
        string _Cat2Count = "0";

        public System.Windows.Visibility DelVisible { get; set; }
    }
}
