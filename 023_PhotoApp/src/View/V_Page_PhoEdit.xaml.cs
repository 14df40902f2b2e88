/*
 * Gives the partial class V_Page_PhoEdit a public parameterless constructor whose body does
 * nothing.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using OpenCvSharp.Extensions;
using Point = System.Windows.Point;

namespace PhotoApp.View;

public partial class V_Page_PhoEdit
{
        public V_Page_PhoEdit()
        {
        }
}
