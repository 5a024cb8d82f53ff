/*
 * Checks the interop helpers: the text of a debug log entry with memory figures,
 * LSAUtility.SetRight and its error codes, and the MQ message calls.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NETCommon.Diag;
using NETCommon.UI;
using Xunit;

namespace NETCommon.Tests
{
	public class Win32Tests
	{
		[DllImport("win32")]
		private static extern int PostThreadMessage(uint threadId, uint message, UIntPtr wParam, IntPtr lParam);

		[DllImport("win32")]
		private static extern int PeekMessage(out MQ.MSG msg, IntPtr hwnd, uint min, uint max, uint remove);

		[Fact]
		public void DebugLogEntryShowsMessagesAndMemory()
		{
			string log = new DebugLogEntry("saving", new Exception("outer", new Exception("inner"))).ToString();
			Assert.Contains("Message: saving\r\n", log);
			Assert.Contains("Exception: outer\r\ninner\r\nStack trace: ", log);
			// Avail and Total must start with a non-zero digit, so both must be positive.
			Assert.Matches(@"Usage: \d+%\.\r\nWorking set: \d+ KB\.\r\nAvail: [1-9]\d* KB\.\r\nTotal: [1-9]\d* KB", log);
		}

		[Fact]
		public void SetRightStoresTheRightAndReportsErrors()
		{
			string store = Path.GetTempFileName();
			// SetRight is expected to write to the file named in NETCOMMON_LSA_RIGHTS one line
			// with the user's SID and the right.
			Environment.SetEnvironmentVariable("NETCOMMON_LSA_RIGHTS", store);
			string message;
			Assert.Equal(0, LSAUtility.SetRight(Environment.UserName, "SeServiceLogonRight", out message));
			Assert.Equal("", message);
			Assert.Matches(@"^S-1-22-1-\d+ SeServiceLogonRight\n$", File.ReadAllText(store));

			// On failure the code is both returned and put into the message: one case is an
			// unknown account, the other an unknown right name.
			Assert.Equal(1332, LSAUtility.SetRight("no-such-user-" + Guid.NewGuid().ToString("N"), "SeServiceLogonRight", out message));
			Assert.Equal("An error occurred while Looking up the Account Name, Error Code: 1332", message);
			Assert.Equal(1313, LSAUtility.SetRight(Environment.UserName, "LogonRight", out message));
			Assert.Equal("An error occurred while adding the account right, Error Code: 1313", message);
			File.Delete(store);
		}

		[Fact]
		public void MessagePumpTakesPostedMessages()
		{
			MQ.MSG msg;
			PostThreadMessage(0, 0x0400, (UIntPtr)5, (IntPtr)7);
			// The peek with a last argument of 0 leaves the message queued. After MQ.PeekMessage
			// the queue is empty.
			Assert.Equal(1, PeekMessage(out msg, IntPtr.Zero, 0, 0, 0));
			Assert.Equal(new IntPtr(5), msg.wParam);
			Assert.Equal(new IntPtr(7), msg.lParam);
			MQ.PeekMessage();
			Assert.Equal(0, PeekMessage(out msg, IntPtr.Zero, 0, 0, 0));

			Thread pump = new Thread(MQ.GetMessage) { IsBackground = true };
			pump.Start();
			// GetMessage blocks on an empty queue and returns once a message has been posted.
			Assert.False(pump.Join(200));
			PostThreadMessage(0, 0x0400, UIntPtr.Zero, IntPtr.Zero);
			Assert.True(pump.Join(5000));
		}
	}
}
