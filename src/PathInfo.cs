using System;
using System.Collections.Generic;
using System.Management;

namespace NETCommon
{
	/// <summary>
	/// The Path Info class.
	/// </summary>
	public class PathInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PathInfo"/> class.
		/// </summary>
		public PathInfo()
		{
			ipAddresses = new List<string>();
			try
			{
				// Every address bound to this machine is collected, so a UNC path naming one of
				// them counts as local.
				foreach (System.Net.NetworkInformation.NetworkInterface n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
				{
					System.Net.NetworkInformation.IPInterfaceProperties ipInfo = n.GetIPProperties();
					foreach (System.Net.NetworkInformation.IPAddressInformation addr in ipInfo.AnycastAddresses)
						ipAddresses.Add(addr.Address.ToString().ToLower());

					foreach (System.Net.NetworkInformation.IPAddressInformation addr in ipInfo.MulticastAddresses)
						ipAddresses.Add(addr.Address.ToString().ToLower());

					foreach (System.Net.NetworkInformation.UnicastIPAddressInformation addr in ipInfo.UnicastAddresses)
						ipAddresses.Add(addr.Address.ToString().ToLower());
				}
			}
			catch
			{
			}

			this.localComputer = new List<string>();
			this.localComputer.Add(Environment.MachineName.ToLower());
			// The machine name and "localhost" are added as well, so \\name\share and
			// \\localhost\share count as local too.
			this.localComputer.Add("localhost");

			networkDrives = new List<string>();
			try
			{
				using (ManagementClass mc = new ManagementClass("Win32_LogicalDisk"))
				{
					foreach (ManagementObject mo in mc.GetInstances())
					{
						uint driveType = Convert.ToUInt32(mo.GetPropertyValue("DriveType"));
						string name = Convert.ToString(mo.GetPropertyValue("Name"));
						// Win32_LogicalDisk numbers drive types as DriveType does. Names are kept as
						// "z:" in lower case to match path.Substring(0, 2).
						if (driveType == (uint)System.IO.DriveType.Network && !string.IsNullOrEmpty(name))
							networkDrives.Add(name.ToLower());
					}
				}
			}
			catch
			{
			}

			lowerCheckList = new List<string>(ipAddresses);
			lowerCheckList.AddRange(localComputer);
		}

		/// <summary>
		/// Determines whether the specified path is a network path.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns>
		/// 	<c>true</c> if the specified path is network path; otherwise, <c>false</c>.
		/// </returns>
		public bool IsNetworkPath(string path)
		{
			if (path != null) path = path.Trim().ToLower();
			// Null, empty and blank paths all throw ArgumentNullException.
			if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("The path is invalid");

			if (path.Length < 2) return false;

			if (path[1] == ':')
			{
				if (networkDrives.Contains(path.Substring(0, 2)))
					return true;
				else
					return false;
			}
			else if (path.StartsWith(@"\"))
			{
				foreach (string server in lowerCheckList)
				{
					// The server part must equal a local name or address.
					if ((path + @"\").StartsWith(@"\\" + server + @"\"))
						return false;
				}
				// Any other path that starts with a backslash counts as remote.
				return true;
			}
			// Relative paths, such as "folder\file", are neither local nor network and are
			// rejected.
			throw new ArgumentException("The path is invalid");
		}

		private List<string> ipAddresses;
		private List<string> localComputer;
		private List<string> networkDrives;
		private List<string> lowerCheckList;
	}
}
