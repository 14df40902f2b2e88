namespace Lib.Interface
{
    /// <summary>
    /// A customer plug-in (Lib.Customer.CustomerHelper) the PhotoApp holds as ResourceGetter.customer_info.
    /// </summary>
    public interface ICustomer
    {
        bool enable();

        /// <summary>Whether the "show-webpage" pages are allowed.</summary>
        bool enable_webpage();

        /// <summary>Called when the app subscribes to a message type.</summary>
        void do_subscriber(string msgtype);

        /// <summary>Edits the page element list (List&lt;uiitem_base&gt;) with the follow data (UIFollowData); returns the elements it added.</summary>
        object Process(object p_elesall, object p_followData);
    }
}
