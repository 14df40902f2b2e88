/*
 * Two plain data holders: a grid cell position with its column and row spans, and an element
 * grouped with three images and a grid.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.UI;
public struct ColRowShowInfo
{
    public int col;
    public int row;

    public int colSpan;
    public int rowSpan;
}
public struct FeBgInfo
{
    public FrameworkElement fe;
    public Image bg_h;
    public Image bg_v;
    public Image bg_hv;
    public Grid grid;
}
