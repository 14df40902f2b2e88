using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Lib.Interface;
using PhotoApp.Tool;

namespace PhotoApp
{
    /// <summary>
    /// Loads the resources the station needs: the customer plug-in (Lib.Customer's
    /// CustomerHelper, kept in customer_info when it is enabled; MsgManager and WebView2Helper call
    /// it), and the server-side images the solution's elements and events name by key, which
    /// ResourceHelper downloads into the asset cache.
    /// </summary>
    internal static class ResourceGetter
    {
        /// <summary>The customer plug-in, or null when it is switched off.</summary>
        internal static ICustomer customer_info;

        /// <summary>
        /// At start-up: the customer plug-in. The default solution's server images are loaded by the start chain
        /// (InitAndGotoDefaultSolu) once GlobalInfo.DefaultSolution is set.
        /// </summary>
        internal static void LoadResource()
        {
            try
            {
                var customer = new Lib.Customer.CustomerHelper();
                customer_info = customer.enable() ? customer : null;
            }
            catch (Exception ex)
            {
                customer_info = null;
                Loger.error(ex);
            }
        }

        /// <summary>
        /// The platform asked for fresh resources (the "update_resource_from_plat" command): reads
        /// the station's settings again and downloads the solution's server images, reporting
        /// progress from 0 to 1. False when the platform could not be reached.
        /// </summary>
        internal static bool do_once_update_from_plat(Action<double> action_progress)
        {
            try
            {
                action_progress?.Invoke(0.1);
                if (!PlatHelper.GetAllSettings(GlobalInfo.DeviceCode, out JsonElement setting_data, out string errorMsg))
                {
                    Loger.error("向服务器请求资源失败：" + errorMsg);
                    return false;
                }
                ServerVersionHelper.setting_data = setting_data;
                action_progress?.Invoke(0.5);
                var ok = load_solution_resources();
                action_progress?.Invoke(1);
                return ok;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>The server images the default solution's elements and events name, downloaded into the asset cache.</summary>
        internal static bool load_solution_resources()
        {
            var solu = GlobalInfo.DefaultSolution?.solu;
            if (solu == null) return true;
            var items = StaticTool.SearchObjectsWithAttribute<uiitem_base>(solu);
            var events = StaticTool.SearchObjectsWithAttribute<do_event_info>(solu);
            var ok_items = ResourceHelper.LoadAllResourceAsync(items).GetAwaiter().GetResult();
            var ok_events = ResourceHelper.LoadAllResourceAsync(events).GetAwaiter().GetResult();
            return ok_items && ok_events;
        }
    }
}
