using System;
using System.Reflection;
using Microsoft.Win32;
using System.IO;
using System.Drawing;

namespace NETCommon
{
	/// <summary>
	/// The registry class.
	/// </summary>
	public static class Reg
	{
		/// <summary>
		/// Gets or sets a value indicating whether to use local machine setting.
		/// </summary>
		/// <value><c>true</c> if local machine; otherwise, <c>false</c>.</value>
		public static bool LocalMachine {get; set;} = false;

		/// <summary>
		/// Gets or sets the name of the application.
		/// </summary>
		/// <value>The name of the application.</value>
		public static string AppName { get; set; } = "";

		/// <summary>
		/// Gets or sets the name of the registry key for the company.
		/// </summary>
		/// <value>The name of the company.</value>
		public static string CompanyName  {get; set;}= "";

		/// <summary>
		/// Determines whether the registry helper has been initialized.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if the registry helper is initialized; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsInitialized()
		{
			// Both names must be non-empty; an empty value would give a wrong key path.
			return (!string.IsNullOrEmpty(CompanyName) && !string.IsNullOrEmpty(AppName));
		}

		/// <summary>
		/// Initializes the registry helper.
		/// </summary>
		/// <returns>True if the registry helper is initialized.</returns>
		public static bool Initialize()
		{
			if (IsInitialized()) return true;

			Assembly entry = Assembly.GetEntryAssembly();
			// The application name is the entry assembly's file name without extension.
			// GetEntryAssembly can be null when called from unmanaged hosts.
			AppName = Path.GetFileNameWithoutExtension(new Uri(entry.GetName().CodeBase).LocalPath);

			// Get the assembly company attribute
			object[] attrs = entry.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
			// Without a company attribute, CompanyName stays empty and initialization fails, so
			// reads return defaults and writes are skipped.
			if (attrs.Length > 0)
			{
				AssemblyCompanyAttribute comp = (AssemblyCompanyAttribute)attrs[0];
				CompanyName = comp.Company;
			}

			return IsInitialized();
		}

		// Format the path to be in the form HKEY_CURRENT_USER\SOFTWARE\company\app
		private static string FormatPath()
		{
			// Writing under HKEY_LOCAL_MACHINE usually needs administrator rights. A failed write
			// is silently ignored in WriteValue.
			if (LocalMachine == true)
				return "HKEY_LOCAL_MACHINE\\SOFTWARE\\" + CompanyName + "\\" + AppName;
			else
				return "HKEY_CURRENT_USER\\SOFTWARE\\" + CompanyName + "\\" + AppName;
		}

		/// <summary>
		/// Writes a value to the registry.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public static void WriteValue(string name, object value)
		{
			try
			{
				if (!Initialize()) return;

				// SetValue creates any missing subkeys. Int32 values are stored as DWORD and
				// strings as REG_SZ.
				Registry.SetValue(FormatPath(), name, value);
				return;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes a rectangle to the registry.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="rect">The retangle.</param>
		public static void WriteRect(string name, Rectangle rect)
		{
			// Stored as "x,y,width,height", for example "10,20,300,200", which ReadRect parses
			// back.
			WriteValue(name, string.Format("{0},{1},{2},{3}", rect.X, rect.Y, rect.Width, rect.Height));
		}
		
		/// <summary>
		/// Writes a Boolean to the registry.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">if set to <c>true</c> [value].</param>
		public static void WriteBool(string name, bool value)
		{
			// Booleans are stored as text so ReadBool can compare them to "true".
			WriteValue(name, value ? "true" : "false");
		}
		
		/// <summary>
		/// Writes a Int32 to the registry.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public static void WriteInt32(string name, Int32 value)
		{
			WriteValue(name, value);
		}
		
		/// <summary>
		/// Writes a String to the registry.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public static void WriteString(string name, string value)
		{
			WriteValue(name, value);
		}

		/// <summary>
		/// Reads a Boolean from the registry.
		/// </summary>
		/// <param name="name">The name of the registry value</param>
		/// <param name="defValue">The default value.</param>
		/// <returns></returns>
		public static bool ReadBool(string name, bool defValue = false)
		{
			if (!Initialize()) return defValue;

			// The match ignores case, so "True" and "TRUE" both read as true.
			return ReadString(name, defValue.ToString().ToLower()).ToLower() == "true";
		}

		/// <summary>
		/// Reads a Int32 from the registry.
		/// </summary>
		/// <param name="name">The name of the registry value</param>
		/// <param name="defValue">The default value.</param>
		/// <returns></returns>
		public static int ReadInt32(string name, Int32 defValue = 0)
		{
			try
			{
				if (!Initialize()) return defValue;
				// A missing value or key yields defValue. A string value such as "42" is also
				// converted.
				return Convert.ToInt32(Registry.GetValue(FormatPath(), name, defValue) ?? defValue);
			}
			catch
			{
				return defValue;
			}
		}
		/// <summary>
		/// Reads a rectangle from the registry.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public static Rectangle ReadRect(string name)
		{
			if (!Initialize()) return Rectangle.Empty;

			string str = ReadString(name, "");
			// An empty or missing value gives Rectangle.Empty rather than a zero-sized rectangle
			// at a position.
			if (string.IsNullOrEmpty(str)) return Rectangle.Empty;

			string[] pp = str.Split(',');
			// Exactly four comma-separated fields are required; anything else gives
			// Rectangle.Empty.
			if (pp.Length != 4) return Rectangle.Empty;
			try
			{ 
				return new Rectangle(int.Parse(pp[0]), int.Parse(pp[1]), int.Parse(pp[2]), int.Parse(pp[3]));
			}
			catch
			{
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Reads a String from the registry.
		/// </summary>
		/// <param name="name">The name of the registry value</param>
		/// <param name="defValue">The default value.</param>
		/// <returns></returns>
		public static string ReadString(string name, string defValue = "")
		{
			try
			{
				if (!Initialize()) return defValue;
				// A value stored as DWORD fails the string cast and gives the default; a missing key,
				// for which GetValue gives null, gives it too.
				return (string)Registry.GetValue(FormatPath(), name, defValue) ?? defValue;
			}
			catch
			{
				return defValue;
			}
		}
	}
}
