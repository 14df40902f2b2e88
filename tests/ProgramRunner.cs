using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Tests
{
    static class ProgramRunner
    {
        /// <summary>Calls the program's own (non-public) Main and returns its console lines.</summary>
        public static string[] RunMain(string assembly, string type, params string[] args)
        {
            MethodInfo main = Assembly.Load(assembly).GetType(type, true).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args }); }
            finally { Console.SetOut(old); }
            return sw.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        public static string UnB64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
}
