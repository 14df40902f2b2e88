/*
 * Abstract Canvas counterpart of BaseEle, keeping the uiitem_base model that a subclass
 * constructor passes in.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.Interface
{
    public abstract class BaseEleCanvas : Canvas
    {
        protected uiitem_base _item;

        protected BaseEleCanvas(uiitem_base item)
        {
            this._item = item;
        }
    }
}
