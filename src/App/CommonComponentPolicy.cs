/*
 * Loads assemblies the runtime fails to find from a fixed subfolder of the common program files
 * directory. Callers call Init on the shared Current instance, which attaches the resolve handler
 * to the current application domain; later Init calls do nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace NETCommon.App
{
	public class CommonComponentPolicy
	{
		private static CommonComponentPolicy current;
		private static bool init = false;

		#region Constructor
		private CommonComponentPolicy()
		{
		}
		#endregion

		#region Private Method
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				string componentFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "GalviVel");

				int idx = args.Name.IndexOf(',');

				string asmName = idx > 0 ? args.Name.Substring(0, idx) + ".dll" : args.Name + ".dll";

				return Assembly.LoadFile(Path.Combine(componentFolder, asmName));
			}
			catch
			{
				// Returning null tells the runtime this handler could not resolve the assembly.
				return null;
			}
		}
		#endregion

		#region Public Method
		public void Init()
		{
			if (init) return;

			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

			init = true;
		}
		#endregion

		#region Public Property
		public static CommonComponentPolicy Current
		{
			get 
			{
				if (current == null) {
					current = new CommonComponentPolicy();
				}

				return current;
			}
		}
		#endregion
	}
}
