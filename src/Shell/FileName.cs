using System;
using System.IO;
using System.Text;

namespace NETCommon.Shell
{
	/// <summary>
	/// File name helpers.
	/// </summary>
	public static class FileName
	{
		/// <summary>
		/// Replaces every character that is not allowed in a file name or in a path.
		/// </summary>
		/// <param name="value">The value to clean.</param>
		/// <param name="replacement">The text that takes the place of each such character.</param>
		/// <param name="isFileName"><c>true</c> for a file name; <c>false</c> for a path, whose folder separators stay.</param>
		/// <returns>The cleaned value.</returns>
		public static string ReplaceNotAllowed(string value, string replacement, bool isFileName)
		{
			char[] notAllowed = isFileName ? Path.GetInvalidFileNameChars() : Path.GetInvalidPathChars();
			StringBuilder sb = new StringBuilder();
			foreach (char c in value)
			{
				if (Array.IndexOf(notAllowed, c) >= 0) sb.Append(replacement);
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
