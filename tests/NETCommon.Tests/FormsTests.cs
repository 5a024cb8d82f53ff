/*
 * Drives the Windows Forms helpers: the tray icon, message boxes, commands, file and folder
 * dialogs and the wait cursor. A modal dialog blocks the test, so Answer must be called before the
 * dialog opens. Its timer then fires inside the dialog's message loop, clicks the chosen button
 * and records the dialog in answered. Once the dialog returns, Shown reads the dialog's private
 * fields to check what it displayed. Pump handles changes that are not modal by processing
 * messages until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NETCommon.UI;
using NETCommon.UI.Utils;
using Xunit;

namespace NETCommon.Tests
{
	/// <summary>
	/// Windows Forms jobs, run under Xvfb; a modal dialog is answered by a timer that clicks its button.
	/// </summary>
	public class FormsTests
	{
		/// <summary>
		/// xUnit runs the tests of one class one after another, so this shared field holds the
		/// dialog of the current test.
		/// </summary>
		private static Form answered;

		private static void Answer(string button, string typedName = null)
		{
			// The Tick handler only runs while a message loop is running on this thread, which is
			// the case once the dialog is shown.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				foreach (Form form in Application.OpenForms)
				{
					Button target = Find<Button>(form, b => b.Text == button);
					if (!form.Modal || target == null) continue;
					// The name is typed into the first combo box of exact type ComboBox that has
					// the DropDown style.
					if (typedName != null) Find<ComboBox>(form, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = typedName;
					// The timer is disposed before the click, so one Answer call answers only one
					// dialog.
					timer.Dispose();
					answered = form;
					target.PerformClick();
					return;
				}
			};
			timer.Start();
		}

		private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				// The search is depth-first. A child of type T that does not match is still
				// searched for a matching descendant.
				T found = child is T && match((T)child) ? (T)child : Find(child, match);
				if (found != null) return found;
			}
			return null;
		}

		private static string Shown(string field)
		{
			return answered.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(answered).ToString();
		}

		private static bool Pump(Func<bool> done)
		{
			// The loop runs at most 100 rounds of 50 ms, about five seconds, and then reports
			// whether the condition has become true.
			for (int i = 0; i < 100 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return done();
		}

		[Fact]
		public void TrayIconHidesMinimisedFormAndBringsItBack()
		{
			using (Form form = new Form())
			using (TrayIcon tray = new TrayIcon())
			{
				int doubleClicks = 0;
				// Linking the form lets the tray icon hide the form when it is minimised and bring
				// it back.
				tray.Form = form;
				tray.DoubleClick += (s, e) => doubleClicks++;
				form.Show();
				Action minimise = () =>
				{
					form.WindowState = FormWindowState.Minimized;
					Assert.True(Pump(() => !form.Visible));
				};
				minimise();
				// The first context menu item must show the form again and restore its normal
				// state.
				tray.ContextMenuStrip.Items[0].PerformClick();
				Assert.True(Pump(() => form.Visible && form.WindowState == FormWindowState.Normal));

				minimise();
				// No user can double-click under test, so NotifyIcon's protected handler is
				// invoked on tray.Nif. It must restore the form and raise DoubleClick once.
				typeof(NotifyIcon).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(tray.Nif, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
				Assert.True(Pump(() => form.Visible && form.WindowState == FormWindowState.Normal));
				Assert.Equal(1, doubleClicks);

				// The setter keeps only the first 60 of the 75 characters.
				tray.Text = new string('x', 75);
				Assert.Equal(new string('x', 60), tray.Text);
			}
		}

		[Fact]
		public void AppMessageBoxShowsCaptionTextAndIcon()
		{
			AppMessageBox.Caption = "NETCommon test";
			Answer("OK");
			AppMessageBox.DisplayError("Could not save", new Exception("outer", new Exception("inner")));
			Assert.Equal("NETCommon test", answered.Text);
			// The text is the message, a blank line, then the messages of the outer and inner
			// exceptions, one to a line.
			Assert.Equal("Could not save\r\n\r\nouter\r\ninner", Shown("msgbox_text"));
			// alert_type names the icon that each Display method chose.
			Assert.Equal("Error", Shown("alert_type"));

			Answer("OK");
			AppMessageBox.DisplayWarning("Careful");
			Assert.Equal("Warning", Shown("alert_type"));
			Answer("OK");
			Assert.Equal(DialogResult.OK, AppMessageBox.DisplayMessage("Done"));
			Assert.Equal("Information", Shown("alert_type"));
			Answer("No");
			Assert.Equal(DialogResult.No, AppMessageBox.AskYesNo("Go on?"));
		}

		[Fact]
		public void CommandJoinsItsItems()
		{
			ToolStripMenuItem menu = new ToolStripMenuItem("Open"), context = new ToolStripMenuItem("Open");
			ToolStripButton button = new ToolStripButton("Open");
			Image image = new Bitmap(16, 16);
			List<object> senders = new List<object>();
			int updates = 0;
			// A click on any of the three items must reach the handler with the command as sender,
			// not the item.
			Command command = new Command("Open", (s, e) => senders.Add(s), (s, e) => updates++, menu, button, context, image);
			Commands commands = new Commands();
			commands.Add(command);
			commands.Add(new Command("Open", (s, e) => { }, (s, e) => updates += 100, new ToolStripMenuItem()));

			menu.PerformClick();
			button.PerformClick();
			context.PerformClick();
			Assert.Equal(new object[] { command, command, command }, senders);
			Assert.True(menu.Image == image && button.Image == image && context.Image == image);
			command.Enabled = false;
			Assert.False(menu.Enabled || button.Enabled || context.Enabled);
			// updates becomes 1, not 101. Only the first command's update handler ran on idle,
			// although a second command named "Open" was also added.
			Application.RaiseIdle(EventArgs.Empty);
			Assert.Equal(1, updates);
		}

		[Fact]
		public void FileFolderSelectionReturnsChoiceOrEmpty()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.txt");
			Directory.CreateDirectory(dir);
			File.WriteAllText(a, "");
			File.WriteAllText(b, "");

			Answer("Open", "a.txt");
			Assert.Equal(a, FileFolderSelection.GetOpenFileName("Text|*.txt", dir));
			// Several files are chosen by typing their quoted names. The result lists a then b.
			Answer("Open", "\"a.txt\" \"b.txt\"");
			Assert.Equal(new[] { a, b }, FileFolderSelection.GetOpenFileNames(null, dir, null, true));
			Answer("Save", "c.txt");
			// Save returns the combined path even though c.txt does not exist.
			Assert.Equal(Path.Combine(dir, "c.txt"), FileFolderSelection.GetSaveFileName(null, dir));
			Answer("OK");
			Assert.Equal(dir, FileFolderSelection.SelectFolder(dir));

			// Cancel gives an empty string, not null, for every kind of dialog.
			Answer("Cancel");
			Assert.Equal("", FileFolderSelection.GetOpenFileName());
			Answer("Cancel");
			Assert.Equal("", FileFolderSelection.GetSaveFileName());
			Answer("Cancel");
			Assert.Equal("", FileFolderSelection.SelectFolder());
			Directory.Delete(dir, true);
		}

		[Fact]
		public void WaitCursorShowsUntilRestored()
		{
			Control control = new Control { Cursor = Cursors.Hand };
			using (new WaitCursor(control))
			{
				Assert.Same(Cursors.WaitCursor, control.Cursor);
			}
			Assert.Same(Cursors.Hand, control.Cursor);

			// After Restore has run, the later Dispose does not overwrite the Cross cursor set in
			// between.
			WaitCursor wait = new WaitCursor(control);
			wait.Restore();
			control.Cursor = Cursors.Cross;
			wait.Dispose();
			Assert.Same(Cursors.Cross, control.Cursor);
		}
	}
}
