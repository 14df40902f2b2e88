using System.Collections.Generic;
using System.Linq;
using Lib.Model;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp
{
    /// <summary>
    /// Elements that follow another element (Lib.Model.UIFollowData, filled by the customer plug-in and the
    /// design tool): each dictionary maps a follower's uicode to the uicode it follows. When the followed
    /// element's size, position or visibility changes (UI_INST_Uwp's property callbacks), the followers take
    /// the same value: "size" followers the width and height, "locsize" followers also left and top,
    /// "visiblehide" followers the visibility.
    /// </summary>
    public class UIFollow
    {
        public static UIFollow inst = new UIFollow();

        public UIFollowData followData = new UIFollowData();

        public void follow_width(string uicode, double width)
        {
            foreach (var fe in followers(uicode, followData.uicode_followcodes_size, followData.uicode_followcodes_locsize))
                fe.Width = width;
        }

        public void follow_height(string uicode, double height)
        {
            foreach (var fe in followers(uicode, followData.uicode_followcodes_size, followData.uicode_followcodes_locsize))
                fe.Height = height;
        }

        public void follow_left(string uicode, double left)
        {
            foreach (var fe in followers(uicode, followData.uicode_followcodes_locsize))
                Canvas.SetLeft(fe, left);
        }

        public void follow_top(string uicode, double top)
        {
            foreach (var fe in followers(uicode, followData.uicode_followcodes_locsize))
                Canvas.SetTop(fe, top);
        }

        public void follow_visiblehide(string uicode, bool visible)
        {
            foreach (var fe in followers(uicode, followData.uicode_followcodes_visiblehide))
                fe.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private static List<FrameworkElement> followers(string uicode, params Dictionary<string, string>[] maps)
        {
            var ret = new List<FrameworkElement>();
            foreach (var map in maps.Where(a => a != null))
            {
                foreach (var kv in map.Where(a => a.Value == uicode))
                {
                    if (UI_INST_Uwp.uielement_uiitem_uicode_fe.TryGetValue(kv.Key, out var fes) && fes != null)
                        ret.AddRange(fes.Where(a => a != null));
                }
            }
            return ret;
        }
    }
}
