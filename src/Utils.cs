using System;
using System.Text;

namespace NETCommon
{
	/// <summary>
	/// General helpers.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Gets the message of an exception and of each inner exception, outermost first, one to a line.
		/// </summary>
		/// <param name="ex">The exception.</param>
		/// <returns>The messages.</returns>
		public static string GetExceptionMessage(Exception ex)
		{
			StringBuilder sb = new StringBuilder();
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (sb.Length > 0) sb.Append("\r\n");
				sb.Append(e.Message);
			}
			return sb.ToString();
		}
	}
}
