using System;

namespace Lib.Model
{
    /// <summary>
    ///     Can be applied to any model class to make it searchable
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SearchableAttribute : Attribute
    {
    }
}
