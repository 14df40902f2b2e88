/*
 * Gives random simulated up and down delays bounded by static Min and Max settings.
 */
using System;

namespace System {
    internal class SimulateHelper {
        public static int Simulate_Delay_Up_Min { get; set; }
        public static int Simulate_Delay_Up_Max { get; set; }
        public static int Simulate_Delay_Dn_Min { get; set; }
        public static int Simulate_Delay_Dn_Max { get; set; }
        /// <summary>
        /// Max of 0 or less means no delay; otherwise Next returns Min up to Max-1, and Min must
        /// not exceed Max.
        /// </summary>
        public static int Simulate_Delay_Dn() {
            if (Simulate_Delay_Dn_Max <= 0)
                return 0;
            var rd = new Random(DateTime.Now.Millisecond);
            return rd.Next(Simulate_Delay_Dn_Min, Simulate_Delay_Dn_Max);
        }
        public static int Simulate_Delay_Up() {
            if (Simulate_Delay_Up_Max <= 0)
                return 0;
            var rd = new Random(DateTime.Now.Millisecond);
            return rd.Next(Simulate_Delay_Up_Min, Simulate_Delay_Up_Max);
        }
    }
}
