/*
 * Lists and runs the public instance properties and parameterless methods declared on SROptions,
 * ordered by their sort priority. An empty argument lists every member. Otherwise the first word
 * picks a member by display name or member name. For a property, any remaining text becomes its
 * new value. A method is invoked.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary> SROptions のデバッグ項目の一覧と実行（SRDebugger のパネルの役：表示名、並び順、数値の範囲） </summary>
	public static class DebugOptions
	{
		/// <summary>
		/// Uses the display name from the attribute when there is one, otherwise the member name;
		/// lookups in Run accept either.
		/// </summary>
		static string NameOf(MemberInfo m) { return m.GetCustomAttribute<SROptions.DisplayNameAttribute>()?.Name ?? m.Name; }

		public static string Run(string arg)
		{
			var options = SROptions.Current;
			// DeclaredOnly leaves out inherited members, and IsSpecialName drops property
			// accessors, so each property is listed once rather than also as get_ and set_
			// methods.
			var members = typeof(SROptions).GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
				.Where(m => m is PropertyInfo || m is MethodInfo mi && !mi.IsSpecialName && mi.GetParameters().Length == 0)
				.OrderBy(m => m.GetCustomAttribute<SROptions.SortAttribute>()?.SortPriority ?? 0).ToList();
			if (arg.Length == 0)
			{
				var sb = new StringBuilder();
				foreach (var m in members)
				{
					// A member without a category still gets the slash, appearing as "/Name".
					string name = m.GetCustomAttribute<CategoryAttribute>()?.Category + "/" + NameOf(m);
					sb.AppendLine(m is PropertyInfo p ? name + " = " + p.GetValue(options) : name + "()");
				}
				return sb.ToString();
			}
			var parts = arg.Split(' ', 2);
			var member = members.FirstOrDefault(m => NameOf(m) == parts[0] || m.Name == parts[0]) ?? throw new ArgumentException("no such option: " + parts[0]);
			try
			{
				if (member is PropertyInfo prop)
				{
					if (parts.Length > 1)
					{
						object value = Convert.ChangeType(parts[1], prop.PropertyType, CultureInfo.InvariantCulture);
						var range = prop.GetCustomAttribute<SROptions.NumberRangeAttribute>();
						// Clamping happens after conversion; e.g. with a range of 0 to 10, the
						// input "15" is stored as 10.
						if (range != null) value = Convert.ChangeType(Math.Clamp(Convert.ToDouble(value), range.Min, range.Max), prop.PropertyType);
						prop.SetValue(options, value);
					}
					// The value is read back after setting, so the reply shows what was actually
					// stored after conversion and clamping.
					return NameOf(prop) + " = " + prop.GetValue(options) + "\n";
				}
				((MethodInfo)member).Invoke(options, null);
			}
			catch (TargetInvocationException e)
			{
				// Exceptions thrown inside a setter or method are logged here and the command
				// returns an empty string; conversion errors and unknown names are not caught and
				// reach the caller.
				Debug.LogException(e.InnerException);
			}
			return "";
		}
	}
}
