/*
 * Declares a static start entry point whose body does nothing.
 */
using Newtonsoft.Json;

namespace PhotoApp.Tool
{
    internal class ScreenKeyBoardHelper
    {
        public static void start()
        {
        }
    }
}
