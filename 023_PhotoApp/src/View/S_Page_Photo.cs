/*
 * Declares a partial class whose only member is an empty parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.View
{
    public partial class S_Page_Photo
    {
        /// <summary>
        /// Takes no arguments and runs no setup of its own.
        /// </summary>
        public S_Page_Photo() {}
    }
    
}
