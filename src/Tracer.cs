using System;

namespace NETCommon
{
	/// <summary>
	/// A trace class.
	/// </summary>
	public static class Tracer
	{
		/// <summary>
		/// Outputs a formatted <see cref="string"/> to the System.Diagnostics.Trace.Listeners collection.
		/// </summary>
		/// <param name="format">A composite format string.</param>
		/// <param name="args">An System.Object array containing zero or more objects to format.</param>
		public static void Trace(string format, params object[] args)
		{
			// With no args, format is still parsed, so a literal brace in it throws
			// FormatException.
			System.Diagnostics.Trace.WriteLine(string.Format(format, args));
		}
	}
}
