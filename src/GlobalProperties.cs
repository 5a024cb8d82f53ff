using System;

namespace NETCommon
{
	/// <summary>
	/// Global property
	/// </summary>
	public static class GlobalProperties
	{
		/// <summary>
		/// Gets the specified property name.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <returns>The property value</returns>
		public static object Get(string propName)
		{
			// Values live in the current AppDomain only, so they are shared by all code in it but
			// not with other domains or processes.
			return AppDomain.CurrentDomain.GetData(propName);
		}

		/// <summary>
		/// Sets the specified property name.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <param name="value">The value.</param>
		public static void Set(string propName, object value)
		{
			AppDomain.CurrentDomain.SetData(propName, value);
		}

		/// <summary>
		/// Gets a string based on the <see cref="GlobalProperties"/> under the specified name.
		/// </summary>
		/// <param name="propName">Property name.</param>
		/// <param name="defValue">The default value.</param>
		/// <returns>The property value or the default value</returns>
		public static string GetString(string propName, string defValue)
		{
			try
			{
				object value;
				// A stored null counts as missing and gives the default.
				if ((value = Get(propName)) != null) return value.ToString();
				else return defValue;
			}
			catch
			{
				return defValue;
			}
		}

		/// <summary>
		/// Gets a bool based on the <see cref="GlobalProperties"/> using the given property name.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <param name="defValue">The default value.</param>
		/// <returns>The property value or the default value</returns>
		public static bool GetBool(string propName, bool defValue)
		{
			try
			{
				object value;
				// A value that cannot be converted, such as the string "yes", gives the default
				// instead of throwing.
				if ((value = Get(propName)) != null) return Convert.ToBoolean(value);
				else return defValue;
			}
			catch
			{
				return defValue;
			}
		}

		/// <summary>
		/// Gets a Int32  based on the <see cref="GlobalProperties"/> using the given property name.
		/// </summary>
		/// <param name="propName">Name of the property.</param>
		/// <param name="defValue">The default value.</param>
		/// <returns>The property value or the default value</returns>
		public static int GetInt32(string propName, int defValue)
		{
			try
			{
				object value;
				// Non-numeric values and values outside the Int32 range give the default.
				if ((value = Get(propName)) != null) return Convert.ToInt32(value);
				else return defValue;
			}
			catch
			{
				return defValue;
			}
		}
	}
}
