using System.Diagnostics;

namespace NETCommon
{
	/// <summary>
	/// Process helper class
	/// </summary>
	public static class ProcessHelper
	{
		/// <summary>
		/// Kills the process.
		/// </summary>
		/// <param name="friendlyName">Name of the friendly.</param>
		public static void KillProcess(string friendlyName)
		{
			try
			{
				// Every process with this name is stopped; the name is given without the ".exe"
				// extension.
				Process[] pp = Process.GetProcessesByName(friendlyName);
				foreach (Process p in pp)
				{
					KillProcess(p, true);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Kills the process.
		/// </summary>
		/// <param name="p">The p.</param>
		/// <param name="freeResources">if set to <c>true</c> [free resources].</param>
		public static void KillProcess(Process p, bool freeResources)
		{
			try
			{
				// Failures, such as a process that has already exited or access denied, are
				// ignored.
				p.Kill();
			}
			catch
			{
			}
			finally
			{
				// Runs even when Kill fails, so the Process object's handle is still released.
				if (freeResources) FreeProcessResources(p);
			}
		}

		/// <summary>
		/// Frees the process resources.
		/// </summary>
		/// <param name="process">The process.</param>
		public static void FreeProcessResources(Process process)
		{
			try
			{
				// Close releases the handle; Dispose in finally runs even if Close throws.
				process.Close();
			}
			finally
			{
			process.Dispose();
			}
		}

		/// <summary>
		/// Frees the resources of the processes.
		/// </summary>
		/// <param name="processes">The processes.</param>
		public static void FreeProcessesResources(Process[] processes)
		{
			foreach (Process p in processes)
			{
				FreeProcessResources(p);
			}
		}
	}
}
