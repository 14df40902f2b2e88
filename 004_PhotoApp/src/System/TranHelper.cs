/*
 * Adds a string extension, trans, that returns its input unchanged.
 */
using System.Windows;

namespace System {
    public static class TranHelper{
        public static string trans(this string str){
            // Null receivers are allowed, and null comes back as null.
            return str;
        }
    }
}
