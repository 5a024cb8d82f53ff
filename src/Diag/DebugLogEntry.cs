/*
 * Records one log entry. Its creation time and a memory snapshot are taken when the entry is
 * built, and ToString renders them with the message and exception as a text block. Every
 * constructor chains to the parameterless one, so each entry gets the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Globalization;

namespace NETCommon.Diag
{
	public class DebugLogEntry
	{		
		private Exception ex;
		private DateTime time = DateTime.Now;
		private string message = "";
		private string memStatus = "";

		public DebugLogEntry()
		{			
			// If querying memory fails, the memory line is left empty instead of the constructor
			// throwing.
			try
			{
				// 取得記憶體狀態
				MEMORYSTATUSEX ms = SystemDiagnostics.GetMemoryStatus();
				// Byte counts are divided by 1024, so 2,097,152 bytes shows as 2048 KB.
				memStatus = String.Format("Usage: {0}%.\r\nWorking set: {1} KB.\r\nAvail: {2} KB.\r\nTotal: {3} KB",
					ms.dwMemoryLoad,
					Environment.WorkingSet / 1024,
					ms.ullAvailPhys / 1024,
					ms.ullTotalPhys / 1024);
			}
			catch { }
		}

		public DebugLogEntry(string message, Exception ex) : this()
		{
			this.message = message;
			this.ex = ex;
		}

		public DebugLogEntry(string message) : this(message, null)
		{ }

		public DebugLogEntry(Exception ex) : this("", ex)
		{}
	
		public DateTime Time
		{
			get { return time; }
		}

		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		public Exception Exception
		{
			get { return ex; }
			set { ex = value; }
		}

		public override string ToString()
		{
			// log時間
			string log = time.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

			// 訊息
			log += "".PadRight(80, '-') + "\r\n";
			log += "Message: " + message.Trim()  + "\r\n";

			// 最後發生的錯誤
			if (ex != null)
			{
				log += "Exception: ";

				// Messages are written from the outermost exception inward, but only the outermost
				// stack trace is added.
				Exception e = ex;
				while (e != null)
				{					
					log += e.Message + "\r\n";
					e = e.InnerException;
				}

				// stack trace
				log += "Stack trace: " + ex.StackTrace + "\r\n";				
			}

			// 記憶體資訊
			log += "Memory: " + memStatus + "\r\n";

			// log end
			log += "\r\n";

			return log;
		}
	}
}
