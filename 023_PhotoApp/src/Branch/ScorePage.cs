/*
 * Code-behind for a page whose constructor is shown empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Branch
{
    public partial class ScorePage
    {
        public ScorePage()
        {
        }
    }
}
