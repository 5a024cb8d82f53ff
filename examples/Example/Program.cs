/*
 * Builds a window whose menu item, toolbar button and tray menu item are all handed to one Command
 * with the CountFiles handler. The tray icon is bound to the form and freed with it. CountFiles
 * asks for a folder, searches it while a wait cursor shows, then reports how many files it found.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NETCommon;
using NETCommon.UI;
using NETCommon.UI.Utils;

namespace Example
{
	/// <summary>
	/// The example's window: one command behind a menu item, a toolbar button and a tray item
	/// counts the files in a folder; minimising hides the window in the tray.
	/// </summary>
	public class MainForm : Form
	{
		private TrayIcon tray = new TrayIcon();
		private Commands commands = new Commands();

		public MainForm()
		{
			Text = "NETCommon example";
			ToolStripMenuItem menuItem = new ToolStripMenuItem("&Count files...");
			ToolStripButton toolButton = new ToolStripButton("Count files");
			ToolStripMenuItem trayItem = new ToolStripMenuItem("Count files...");
			MenuStrip menu = new MenuStrip();
			menu.Items.Add(new ToolStripMenuItem("&File", null, menuItem));
			Controls.Add(new ToolStrip(toolButton));
			Controls.Add(menu);
			MainMenuStrip = menu;

			tray.Form = this;
			tray.Text = Text;
			tray.Icon = SystemIcons.Application;
			tray.ContextMenuStrip.Items.Add(trayItem);
			commands.Add(new Command("CountFiles", CountFiles, null, menuItem, toolButton, trayItem));
		}

		private void CountFiles(object sender, EventArgs e)
		{
			string folder = FileFolderSelection.SelectFolder();
			// An empty result is treated as no folder chosen, so nothing is searched.
			if (folder == "") return;
			string[] files;
			// The using block restores the cursor before the message box appears, even if the
			// search throws.
			using (new WaitCursor(this))
			{
				files = new FileSearch().GetFiles(folder, true);
			}
			AppMessageBox.DisplayMessage(files.Length + " files in " + folder);
		}

		protected override void Dispose(bool disposing)
		{
			// The tray icon is disposed only on an explicit dispose, not from the finalizer.
			if (disposing) tray.Dispose();
			base.Dispose(disposing);
		}

		[STAThread]
		private static void Main()
		{
			// The caption is set before Application.Run, so it is in place before the form can
			// show any message.
			AppMessageBox.Caption = "NETCommon example";
			Application.Run(new MainForm());
		}
	}
}
