/*
 * Declares S_Page_AIGC, an empty class with no members.
 */
namespace PhotoApp.View
{
    public class S_Page_AIGC
    {
    }
}
