/*
 * Shows a pen preview built by PenPreviewFactory as its only child. The IPenBase members
 * ChangeColor, Slt and SltNot have empty bodies, so calls to them change nothing.
 */
using Lib.Model;
using System.Drawing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    public sealed class UC_ClothItem_Draw_Pen : Grid, IPenBase
    {
        public UC_ClothItem_Draw_Pen()
        {
            Children.Add(PenPreviewFactory.CreatePenPreview());
        }

        public void ChangeColor(Color cr)
        {
        }

        public void Slt()
        {
        }

        public void SltNot()
        {
        }
    }
}
