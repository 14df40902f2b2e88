/*
 * Gives the partial view class an empty public parameterless constructor.
 */
namespace PhotoApp.View
{
    public partial class V_Page_AIGC
    {
        public V_Page_AIGC() { }
    }
}
