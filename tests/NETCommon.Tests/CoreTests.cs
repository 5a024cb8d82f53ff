/*
 * Tests the core NETCommon helpers through xUnit: component policy start-up, file search and its
 * events, global properties, mail recipients, network path detection, process ending, reflection
 * access, registry settings, a timed cache, a thread-safe queue and the tracer. Where a test
 * creates folders, files, an executable or a registry key, it gives them GUID-based names so they
 * cannot clash, and removes them at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using NETCommon.App;
using NETCommon.Mail;
using Xunit;

namespace NETCommon.Tests
{
	public class CoreTests
	{
		[Fact]
		public void MissingAssemblyStillFailsAfterInit()
		{
			// Init runs twice to show that a repeated call is accepted. The GUID in the assembly
			// name means no real assembly can match, so the load must still end in
			// FileNotFoundException.
			CommonComponentPolicy.Current.Init();
			CommonComponentPolicy.Current.Init();
			Assert.Throws<FileNotFoundException>(() => Assembly.Load("NETCommon.Missing" + Guid.NewGuid().ToString("N")));
		}

		[Fact]
		public void FileSearchFiltersAndReportsEvents()
		{
			// The tree is root with a.TXT, b.doc, c.bin and an empty folder gone, then sub with
			// d.txt, then sub/inner with e.doc.
			string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			string sub = Path.Combine(root, "sub"), inner = Path.Combine(sub, "inner"), gone = Path.Combine(root, "gone");
			Directory.CreateDirectory(inner);
			Directory.CreateDirectory(gone);
			foreach (string f in new[] { "a.TXT", "b.doc", "c.bin", "sub/d.txt", "sub/inner/e.doc" }) File.WriteAllText(Path.Combine(root, f), "");

			// The filter is given comma-separated and in mixed case, and it is read back as
			// "txt;doc". a.TXT still matches, so matching ignores case, and c.bin is left out.
			FileSearch search = new FileSearch("TXT,doc");
			List<FileSearchEventArgs> events = new List<FileSearchEventArgs>();
			// When the non-error event for gone arrives, with an empty FilePath, the handler
			// deletes that folder. The search's later work on gone then fails, and the search must
			// report this through error events rather than throw.
			search.FileSearchEvent += (s, e) =>
			{
				events.Add(e);
				if (e.DirectoryPath == gone && e.FilePath == "" && !e.IsError) Directory.Delete(gone);
			};
			string[] files = search.GetFiles(root, true);
			// The result order is not fixed, so both sides are sorted before they are compared.
			Assert.Equal(new[] { "a.TXT", "b.doc", "sub/d.txt", "sub/inner/e.doc" }.Select(f => Path.Combine(root, f)), files.OrderBy(f => f));
			Assert.Equal("txt;doc", search.ExtensionFilter);
			// Each returned file must also have been reported once through an event that carries
			// its path.
			Assert.Equal(files.OrderBy(f => f), events.Where(e => e.FilePath != "").Select(e => e.FilePath).OrderBy(f => f));
			// Each folder below root gets one event with an empty FilePath, and root itself gets
			// none.
			Assert.Equal(new[] { gone, sub, inner }, events.Where(e => e.FilePath == "" && !e.IsError).Select(e => e.DirectoryPath).OrderBy(d => d));
			// Deleting gone from the handler must produce exactly two error events, both for that
			// folder.
			Assert.Equal(new[] { gone, gone }, events.Where(e => e.IsError).Select(e => e.DirectoryPath));

			// gone has already been deleted by the handler, so only sub and inner are left to
			// list. Without recursion only sub is listed.
			Assert.Equal(new[] { sub, inner }, search.GetDirectories(root, true).OrderBy(d => d));
			Assert.Equal(new[] { sub }, search.GetDirectories(root, false));
			// A limit of one caps the result even when the search recurses.
			search.MaxFilesToRead = 1;
			Assert.Single(search.GetFiles(root, true));

			events.Clear();
			// Searching a folder that no longer exists yields an empty result and one error event,
			// not an exception.
			Assert.Empty(search.GetDirectories(gone, false));
			Assert.Equal(gone, events.Single(e => e.IsError).DirectoryPath);
			Directory.Delete(root, true);
		}

		[Fact]
		public void GlobalPropertiesReadTypedValuesOrDefaults()
		{
			// The keys carry a test prefix because GlobalProperties is process-wide and the values
			// stay after the test.
			GlobalProperties.Set("NETCommon.Tests.Count", "42");
			GlobalProperties.Set("NETCommon.Tests.Flag", true);
			GlobalProperties.Set("NETCommon.Tests.Big", long.MaxValue);
			Assert.Equal(42, GlobalProperties.GetInt32("NETCommon.Tests.Count", 0));
			Assert.Equal("42", GlobalProperties.GetString("NETCommon.Tests.Count", ""));
			Assert.True(GlobalProperties.GetBool("NETCommon.Tests.Flag", false));
			// The stored "42" is not a boolean. The call returns true, which is also the default
			// that was passed.
			Assert.True(GlobalProperties.GetBool("NETCommon.Tests.Count", true));
			// long.MaxValue does not fit in an Int32, so the default -1 comes back instead of an
			// overflow.
			Assert.Equal(-1, GlobalProperties.GetInt32("NETCommon.Tests.Big", -1));
			Assert.Equal(-1, GlobalProperties.GetInt32("NETCommon.Tests.None", -1));
			Assert.Equal("none", GlobalProperties.GetString("NETCommon.Tests.None", "none"));
		}

		[Fact]
		public void MailRecipientTakesAddressAsNameAndToAsType()
		{
			// With no display name given, the address serves as the display name, and the type
			// defaults to To.
			MailRecipient to = new MailRecipient("ann@example.com");
			MailRecipient bcc = new MailRecipient("bob@example.com", RecipientType.Bcc);
			Assert.Equal("ann@example.com", to.DisplayName);
			Assert.Equal(RecipientType.To, to.Type);
			Assert.Equal("bob@example.com", bcc.DisplayName);
			Assert.Equal(RecipientType.Bcc, bcc.Type);
		}

		[Fact]
		public void PathInfoTellsLocalFromNetworkPaths()
		{
			PathInfo info = new PathInfo();
			Assert.False(info.IsNetworkPath(@"\\" + Environment.MachineName + @"\share"));
			Assert.False(info.IsNetworkPath(@"\\LOCALHOST\share\file"));
			Assert.False(info.IsNetworkPath(@"\\127.0.0.1\share"));
			Assert.True(info.IsNetworkPath(@"\\fileserver\share"));
			Assert.True(info.IsNetworkPath(@"\\localhostile\share"));
			Assert.False(info.IsNetworkPath(@"c:\folder"));
			Assert.Throws<ArgumentNullException>(() => info.IsNetworkPath(" "));
			Assert.Throws<ArgumentException>(() => info.IsNetworkPath(@"folder\file"));
		}

		[Fact]
		public void ProcessHelperEndsProcessesByNameAndObject()
		{
			// The 12-hex-character name is unique, so ending processes by name can only reach the
			// copies started here. The test needs a Unix-like host that has /bin/sleep.
			string name = "nc" + Guid.NewGuid().ToString("N").Substring(0, 12);
			string exe = Path.Combine(Path.GetTempPath(), name);
			File.Copy("/bin/sleep", exe);
			// A sleep of 60 keeps each process alive well past the five-second waits.
			Func<Process> start = () => Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
			Process first = start(), second = start();
			ProcessHelper.KillProcess(name);
			Assert.True(first.WaitForExit(5000) && second.WaitForExit(5000));

			Process third = start();
			ProcessHelper.KillProcess(third, false);
			Assert.True(third.WaitForExit(5000));
			// After the resources are freed, reading ExitCode on third is expected to throw
			// InvalidOperationException.
			ProcessHelper.FreeProcessesResources(new[] { first, second, third });
			Assert.Throws<InvalidOperationException>(() => third.ExitCode);
			File.Delete(exe);
		}

		/// <summary>
		/// Sample has a public property, a private property and a public method, so the test can
		/// check that Reflection reaches non-public members.
		/// </summary>
		private class Sample
		{
			public string Name { get; set; }
			private int Secret { get; set; }
			public int Add(int x, int y) { return x + y; }
		}

		[Fact]
		public void ReflectionReachesPropertiesAndMethods()
		{
			Sample sample = new Sample();
			Reflection reflection = new Reflection(sample);
			// Indexer names ignore case, so "NAME" sets Name and "secret" reaches the private
			// Secret. CallMethod matches the name exactly, so "add" throws MissingMethodException.
			reflection["NAME"] = "box";
			Assert.Equal("box", sample.Name);
			reflection["secret"] = 7;
			Assert.Equal(7, reflection["Secret"]);
			Assert.Equal(5, reflection.CallMethod("Add", 2, 3));
			Assert.Throws<MissingMethodException>(() => reflection.CallMethod("add", 2, 3));
		}

		[Fact]
		public void RegWritesAndReadsSettings()
		{
			// A fresh AppName means nothing is stored yet, so the first reads return the defaults
			// true and 7. The final cleanup deletes the whole SOFTWARE\NETCommonTests tree of the
			// current user.
			Reg.CompanyName = "NETCommonTests";
			Reg.AppName = Guid.NewGuid().ToString("N");
			Assert.True(Reg.ReadBool("Flag", true));
			Assert.Equal(7, Reg.ReadInt32("Count", 7));

			Reg.WriteBool("Flag", false);
			Reg.WriteInt32("Count", 42);
			Reg.WriteString("Name", "box");
			Reg.WriteRect("Bounds", new Rectangle(10, 20, 300, 200));
			Assert.False(Reg.ReadBool("Flag", true));
			Assert.Equal(42, Reg.ReadInt32("Count"));
			Assert.Equal("box", Reg.ReadString("Name"));
			Assert.Equal(new Rectangle(10, 20, 300, 200), Reg.ReadRect("Bounds"));
			// A missing value gives the default. Reading the integer Count as a string also gives
			// the default, and reading the string Name as a rectangle gives Rectangle.Empty.
			Assert.Equal("none", Reg.ReadString("Other", "none"));
			Assert.Equal("none", Reg.ReadString("Count", "none"));
			Assert.Equal(Rectangle.Empty, Reg.ReadRect("Name"));
			Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\NETCommonTests");
		}

		[Fact]
		public void SmartCacheDependencyRefreshesAfterTimeout()
		{
			int calls = 0;
			SmartCacheDependency cache = new SmartCacheDependency(300);
			// Each fetch stores the next count, so the value shows how many fetches ran. The first
			// call fetches 1 and the second reuses it. The refetch after the 400 ms sleep, which
			// outlasts the timeout of 300, gives 2.
			cache.GetData += (s, e) => e.Data = ++calls;
			Assert.Equal(1, cache.GetCurrentData());
			Assert.Equal(1, cache.GetCurrentData());
			Thread.Sleep(400);
			Assert.Equal(2, cache.GetCurrentData());
		}

		[Fact]
		public void ThreadSafeQueueKeepsOrderAndFinds()
		{
			// Items leave in the order they were added. Find returns the match without removing
			// it, or null when nothing matches. Dequeue on an empty queue returns null.
			ThreadSafeQueue<string> queue = new ThreadSafeQueue<string>();
			queue.Enqueue("a", false);
			queue.Enqueue("b", false);
			Assert.Equal("b", queue.Find(s => s == "b"));
			Assert.Null(queue.Find(s => s == "z"));
			Assert.Equal("a", queue.Dequeue());
			Assert.Equal("b", queue.Dequeue());
			Assert.Null(queue.Dequeue());
			queue.Enqueue("c", true);
			// With true, the test does not expect "c" at once and polls for up to five seconds for
			// it to appear.
			Assert.True(SpinWait.SpinUntil(() => queue.Find(s => s == "c") != null, 5000));
		}

		[Fact]
		public void ThreadSafeQueueFindsWhileOthersChangeIt()
		{
			ThreadSafeQueue<string> queue = new ThreadSafeQueue<string>();
			for (int i = 0; i < 100; i++) queue.Enqueue("item" + i, false);
			bool stop = false;
			// The other thread keeps adding and removing items while Find runs 2000 times. The
			// test passes only if no Find call throws while the queue changes.
			Thread other = new Thread(() => { while (!stop) { queue.Enqueue("more", false); queue.Dequeue(); } });
			other.Start();
			try
			{
				for (int i = 0; i < 2000; i++) queue.Find(s => s == "none");
			}
			finally
			{
				// The thread is stopped in finally, so it cannot keep running if Find throws.
				stop = true;
				other.Join();
			}
		}

		[Fact]
		public void TracerWritesFormattedLine()
		{
			StringWriter writer = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(writer);
			Trace.Listeners.Add(listener);
			try
			{
				// The arguments are formatted into the pattern as string.Format would, and the
				// result is written as one line.
				Tracer.Trace("{0} files in {1}", 3, "tmp");
				listener.Flush();
				Assert.Equal("3 files in tmp" + Environment.NewLine, writer.ToString());
			}
			finally
			{
				// The listener is removed even on failure, so it captures no trace output from
				// other tests.
				Trace.Listeners.Remove(listener);
			}
		}
	}
}
