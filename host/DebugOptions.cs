using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Host
{
	/// <summary> SROptions のデバッグ項目の一覧と実行 </summary>
	public static class DebugOptions
	{
		public static string Run(string arg)
		{
			var options = SROptions.Current;
			var members = typeof(SROptions).GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
				.Where(m => m is PropertyInfo || m is MethodInfo mi && !mi.IsSpecialName && mi.GetParameters().Length == 0).ToList();
			if (arg.Length == 0)
			{
				var sb = new StringBuilder();
				foreach (var m in members)
				{
					sb.AppendLine(m is PropertyInfo p ? m.Name + " = " + p.GetValue(options) : m.Name + "()");
				}
				return sb.ToString();
			}
			var parts = arg.Split(' ', 2);
			var member = members.FirstOrDefault(m => m.Name == parts[0]) ?? throw new ArgumentException("no such option: " + parts[0]);
			if (member is PropertyInfo prop)
			{
				if (parts.Length > 1) prop.SetValue(options, Convert.ChangeType(parts[1], prop.PropertyType, CultureInfo.InvariantCulture));
				return prop.Name + " = " + prop.GetValue(options) + "\n";
			}
			((MethodInfo)member).Invoke(options, null);
			return "";
		}
	}
}
