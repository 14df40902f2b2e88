/*
 * Generates C# source text that rebuilds an object through an object initializer, prefixed with
 * "return" and ending with ";". get_property_joinstr walks public properties that have both a
 * public getter and a public setter, and skips a fixed list of names. It also skips any property
 * whose value's string form equals that of a freshly constructed instance. Each remaining property
 * becomes one assignment line, with recursion one indent deeper into class-typed values and
 * collection elements. The type needs a public parameterless constructor, because
 * Activator.CreateInstance builds the default instance used for comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static System.StaticTool;
using System.Text;
using System.Windows.Forms;

namespace PhotoApp.Tool
{
    class ScriptHelper
    {
        internal static string item_to_csharpcode(object uiitem)
        {
            // Level 1 indents the properties by seven spaces and leaves the braces unindented.
            string result = "return " + get_property_joinstr(uiitem, 1) + ";";
            return result;
        }

        private static string get_property_joinstr(object uiitem, int level = 0)
        {
            // Each level adds seven spaces, and whiteSpaceend, one level less, indents the braces.
            // level must be at least 1, because Enumerable.Range with a count of -1 throws
            // ArgumentOutOfRangeException.
            string whiteSpace = string.Join("", Enumerable.Range(0, level).Select(a => "       "));
            string whiteSpaceend = string.Join("", Enumerable.Range(0, level - 1).Select(a => "       "));
            StringBuilder resultSb = new StringBuilder();
            PropertyInfo[] props = uiitem.GetType().GetProperties();
            // Both caches are local to this call, so a default instance is created again on every
            // call and at every nesting level.
            Dictionary<Type, Dictionary<string, object>> defaultpropdict = new Dictionary<Type, Dictionary<string, object>>();//property默认的值
            Dictionary<Type, object> defaultobjdict = new Dictionary<Type, object>();
            List<string> strfirst = new[] { "id", "uicode", "uiname", "name"}.ToList();

            // id, uicode, uiname and name come first, in that order. Then come value types (1),
            // then class types including string, arrays and lists (2). Last come non-class
            // properties, such as interface-typed ones, whose current value is an
            // IEnumerable<object> (3).
            foreach (PropertyInfo requirement in props.OrderBy(a => strfirst.Contains(a.Name) ? strfirst.IndexOf(a.Name) : int.MaxValue)
                        .ThenBy(a => a.PropertyType.IsClass ? 2 : is_IEnumerable(a, uiitem) ? 3 : 1))
            {
                if (requirement.Name == "events_all_remark")
                {
                    continue;
                }
                if (requirement.Name == "events_all_count")
                {
                    continue;
                }
                if (requirement.Name == "parent_uicode")
                {
                    continue;
                }
                if (requirement.Name == "parent_id")
                {
                    continue;
                }
                if (requirement.Name == "width_init")
                {
                    continue;
                }
                if (requirement.Name == "height_init")
                {
                    continue;
                }
                if (requirement.Name == "dynamic_val")
                {
                    continue;
                }
                if (requirement.Name == "file_path_inserver")
                {
                    continue;
                }
                // GetGetMethod() and GetSetMethod() without arguments return only public
                // accessors, so a property with a non-public side is also skipped.
                if (requirement.GetGetMethod() == null)
                {
                    continue;//不能Get的，跳过
                }
                if (requirement.GetSetMethod() == null)
                {
                    continue;//不能Set的，跳过
                }
                object requirement_value_default = null;
                if (!defaultpropdict.ContainsKey(uiitem.GetType()))
                {
                    defaultobjdict.Add(uiitem.GetType(), Activator.CreateInstance(uiitem.GetType()));
                    defaultpropdict.Add(uiitem.GetType(), new Dictionary<string, object>());
                }
                if (!defaultpropdict[uiitem.GetType()].ContainsKey(requirement.Name))
                {
                    // The default value is read from the fresh instance once per property name.
                    defaultpropdict[uiitem.GetType()][requirement.Name] = requirement.GetValue(defaultobjdict[uiitem.GetType()]);
                }
                requirement_value_default = defaultpropdict[uiitem.GetType()][requirement.Name];

                object requirement_value = null;
                try
                {
                    // A getter that throws leaves requirement_value null, which is then compared
                    // with the default like any other value.
                    requirement_value = requirement.GetValue(uiitem);
                }
                catch (Exception)
                {
                }

                // Comparison uses the ValStr text of both values, so any property whose text
                // matches the default is left out of the output.
                if (StaticTool.ValStr(requirement_value) == StaticTool.ValStr(requirement_value_default))
                {
                    continue;
                }
                // Strings become verbatim literals with quotes doubled, so a"b is written as
                // @"a""b". A null value prints as @"" because string.Format renders null as empty.
                if (requirement.PropertyType == typeof(string))
                    resultSb.AppendLine(string.Format("{0}{1} = @\"{2}\", ", whiteSpace, requirement.Name, (requirement_value as string)?.Replace("\"", "\"\"")));
                else if (new[] { "Double", "Int32", "Int64", "Float" }.Contains(requirement.PropertyType.Name))
                {
                    // Numeric values are written with their default ToString form through
                    // string.Format.
                    resultSb.AppendLine(string.Format("{0}{1} = {2}, ", whiteSpace, requirement.Name, requirement_value));
                }
                else if (requirement.PropertyType == typeof(bool) || StaticTool.ValStr(requirement_value).ToLower() == "true" || StaticTool.ValStr(requirement_value).ToLower() == "false")
                    resultSb.AppendLine(whiteSpace + requirement.Name + " = " + requirement_value.ToString().ToLower() + ", ");
                else if (requirement.PropertyType.IsEnum)
                    resultSb.AppendLine(string.Format("{0}{1} =  {2}.{3}, ", whiteSpace, requirement.Name, requirement.PropertyType.FullName, requirement_value));
                else if (requirement_value is IEnumerable<object>)
                {
                    // Only non-empty sequences are written. The element type in new X[] or new
                    // List<X>() comes from the first element's runtime Name. String elements
                    // become verbatim literals, and other elements recurse one level deeper.
                    List<object> items = (requirement_value as IEnumerable<object>).ToList();
                    if (items.Any())
                    {
                        string itemstr = string.Join(",", items.Select(a => "\r\n" + whiteSpace + "  " + (a is string ? "@\"" + ((string)a).Replace("\"", "\"\"") + "\"" : get_property_joinstr(a, level + 1))));
                        // Only a System.Array is written with array syntax, and any other
                        // collection is written as a List<...>.
                        if (requirement_value is System.Array)
                        {
                            resultSb.AppendLine(whiteSpace + requirement.Name + " = new " + items.First().GetType().Name + "[]{" + itemstr + "\r\n" + whiteSpace + "}, ");
                        }
                        else
                        {
                            resultSb.AppendLine(whiteSpace + requirement.Name + " = new List<" + items.First().GetType().Name + ">(){" + itemstr + "\r\n" + whiteSpace + "}, ");
                        }
                    }
                }
                else if (requirement.PropertyType.IsClass)
                    resultSb.AppendLine(whiteSpace + requirement.Name + " =  " + (requirement_value == null ? "null" : get_property_joinstr(requirement_value, level + 1)) + " , ");
                else if (requirement.PropertyType.IsValueType && !requirement.PropertyType.IsGenericTypeDefinition)
                    resultSb.AppendLine(string.Format("{0}{1} = ({2})System.ComponentModel.TypeDescriptor.GetConverter(typeof({2})).ConvertFromInvariantString(@\"{3}\"), ", whiteSpace, requirement.Name, requirement_value.GetType().FullName, System.ComponentModel.TypeDescriptor.GetConverter(requirement_value).ConvertToInvariantString(requirement_value)));
                else
                {
                    MessageBox.Show("error");
                }
            }
            // The output is "new TypeName()", then braces at the parent indent around one "Name =
            // value, " line per property. The type is written by its short Name, not its full
            // name.
            string result = "new " + uiitem.GetType().Name + "()\r\n" + whiteSpaceend + "{\r\n" + resultSb.ToString() + "\r\n" + whiteSpaceend + "}";
            return result;
        }
        private static bool is_IEnumerable(PropertyInfo pi, object uiitem)
        {
            try
            {
                // The getter runs only to test the value's type. A null value or a throwing getter
                // counts as not enumerable.
                return pi.GetValue(uiitem) is IEnumerable<object>;
            }
            catch (Exception)
            {
                return false;
            }
       }
    }
}
