/*
 * Window that exposes its canvas through a public field, is resized through SetContentSize and is
 * moved by left-button dragging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace PhotoApp
{
    public partial class MainWindow800:Window
    {
        public MainWindow800()
        {
            InitializeComponent();
            // The field stays null until this assignment, which runs after InitializeComponent.
            gridContainer = gridContainerUI;
        }

        public Canvas gridContainer = null;

        /// <summary>
        /// Width and height are applied as given, each on its own, to both the canvas and the
        /// visual.
        /// </summary>
        public void SetContentSize(double width, double height)
        {    //请注意：不要锁定图片比例，否则行程后续一堆问题
            gridContainerUI.Width = width;
            gridContainerUI.Height = height;
            visual.Width = width;
            visual.Height = height;
        }
       
        private void win_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
