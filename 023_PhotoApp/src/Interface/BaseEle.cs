/*
 * Abstract Grid base for interface elements, keeping the uiitem_base model that each subclass is
 * built from.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.Interface
{
    public abstract class BaseEle : Grid
    {
        protected uiitem_base _item;

        protected BaseEle(uiitem_base item)
        {
            this._item = item;
        }
    }
}
