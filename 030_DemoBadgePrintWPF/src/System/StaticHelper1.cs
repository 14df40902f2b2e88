using System.ComponentModel;

namespace System
{
    /// <summary>
    /// This program's copy of GetEnumDescription (PhotoApp's StaticTool): the [Description] text of an
    /// enum value, or its name when it has none.
    /// </summary>
    internal static class StaticHelper1
    {
        public static string GetEnumDescriptionUv(this Enum enumValue)
        {
            try
            {
                var memberInfos = enumValue.GetType().GetMember(enumValue.ToString());
                if (memberInfos != null && memberInfos.Length > 0)
                {
                    var attrs = memberInfos[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                        return ((DescriptionAttribute)attrs[0]).Description;
                }
                return enumValue.ToString();
            }
            catch (Exception)
            {
                return "Unknown";
            }
        }
    }
}
