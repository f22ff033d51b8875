// Stand-in for the broker's entry-assembly helper: title, company and product of the program.
using System;
using System.Reflection;

namespace GalvoZa.BMXNet.Util
{
	public static class EntryAssemblyInfo
	{
		private static Assembly Entry
		{
			get { return Assembly.GetEntryAssembly() ?? typeof(EntryAssemblyInfo).Assembly; }
		}

		private static T Attribute<T>() where T : Attribute
		{
			return (T)System.Attribute.GetCustomAttribute(Entry, typeof(T));
		}

		public static string AssemblyTitle
		{
			get
			{
				AssemblyTitleAttribute a = Attribute<AssemblyTitleAttribute>();
				return a != null && a.Title.Length > 0 ? a.Title : Entry.GetName().Name;
			}
		}

		public static string AssemblyCompany
		{
			get
			{
				AssemblyCompanyAttribute a = Attribute<AssemblyCompanyAttribute>();
				return a == null ? "" : a.Company;
			}
		}

		public static string AssemblyProduct
		{
			get
			{
				AssemblyProductAttribute a = Attribute<AssemblyProductAttribute>();
				return a != null && a.Product.Length > 0 ? a.Product : Entry.GetName().Name;
			}
		}

		public static string AssemblyVersion
		{
			get { return Entry.GetName().Version.ToString(); }
		}
	}
}
