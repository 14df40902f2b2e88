/*
 * An empty settings class; it gets only ModelBase change notification.
 */
namespace PhotoApp
{
    public class CfgOther : ModelBase
    {
    }
}
