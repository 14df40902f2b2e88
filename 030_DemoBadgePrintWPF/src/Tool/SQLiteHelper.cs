using System.Data.Common;
using System.Data.SQLite;

namespace Demo.BadgePrint.WPF.Tool
{
}
