using System.Windows;
using System.Windows.Media.Animation;

namespace PhotoApp
{
    public partial class MainWindow
    {
        /// <summary>Called after the solution settings panel closes (Button_Click_5); whoever opened it may set it.</summary>
        internal EventHandler cd_Click;

        /// <summary>
        /// The show animation of a page hosted in its own view (goto_page): the page's do_animation event after
        /// loading, idx-th of them (-1: the last); a page without one fades in from the left.
        /// </summary>
        private param_info GetShowAnimationType(int idx, uiitem_base pageitem)
        {
            var anis = (pageitem?.events_after_loaded ?? new List<condition_event_info>())
                .Where(a => a.events != null).SelectMany(a => a.events)
                .Where(a => a.do_event == eventtype.do_animation && a.do_event_param != null)
                .Select(a => a.do_event_param).ToList();
            if (anis.Count > 0)
                return anis[idx < 0 || idx >= anis.Count ? anis.Count - 1 : idx];
            return new param_info { animation_type = ShaderEffectType.toolAni_fade_show_from_left, visible_after_event = true };
        }

        /// <summary>Shows the window that owns a page view, fading it in.</summary>
        private void ShowViewFromAnimation(Window owner)
        {
            if (owner == null) return;
            owner.Opacity = 0;
            owner.Show();
            owner.Activate();
            owner.BeginAnimation(Window.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300)));
        }
    }
}
