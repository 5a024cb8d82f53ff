using System;
using System.IO;

namespace NETCommon.Shell
{
	/// <summary>
	/// The well-known folders of the machine and the user.
	/// </summary>
	public static class Folders
	{
		/// <summary>
		/// Gets the folder of the running program.
		/// </summary>
		/// <returns>The folder that the program was started from.</returns>
		public static string GetCurrentProcessFolder()
		{
			// The program's base folder, not the process's main module, which is mono itself under
			// Mono.
			return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Gets the user's application data folder.
		/// </summary>
		public static string GetAppDataFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		}

		/// <summary>
		/// Gets the application data folder shared by all users.
		/// </summary>
		public static string GetCommonAppDataFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		}

		/// <summary>
		/// Gets the user's documents folder.
		/// </summary>
		public static string GetMyDocumentsFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		}

		/// <summary>
		/// Gets the user's desktop folder.
		/// </summary>
		public static string GetDesktopFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		}

		/// <summary>
		/// Gets the My Computer special folder.
		/// </summary>
		public static string GetMyComputerFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
		}

		/// <summary>
		/// Gets the temporary folder.
		/// </summary>
		public static string GetTempFolder()
		{
			return Path.GetTempPath();
		}
	}
}
