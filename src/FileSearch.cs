using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace NETCommon
{
	/// <summary>
	/// The file search class
	/// </summary>
	public class FileSearch
	{
		/// <summary>
		/// Occurs when [file search event].
		/// </summary>
		public event EventHandler<FileSearchEventArgs> FileSearchEvent;
		/// <summary>
		/// Raises the <see cref="E:FileSearchEvent"/> event.
		/// </summary>
		/// <param name="e">The <see cref="NETCommon.FileSearchEventArgs"/> instance containing the event data.</param>
		protected virtual void OnFileSearchEvent(FileSearchEventArgs e)
		{
			// Any exception thrown by a subscriber is swallowed here, so a failing handler never
			// stops the search.
			try
			{
				if (FileSearchEvent != null) FileSearchEvent(this, e);
			}
			catch
			{
			}
		}

		private int maxFileToRead = 0;
		private List<string> extensions = new List<string>();
		private string rootDirectory = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSearch"/> class.
		/// </summary>
		public FileSearch()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileSearch"/> class.
		/// </summary>
		/// <param name="filter">The filter.</param>
		public FileSearch(string filter)
		{
			this.ExtensionFilter = filter;
		}

		private bool IsExtMatch(string path)
		{
			// An empty filter matches every file. Extensions are compared lower-cased and without
			// the dot, so "C:\a\B.TXT" is checked as "txt".
			return this.extensions.Count == 0 || this.extensions.Contains(Path.GetExtension(path).ToLower().TrimStart(new char[] { '.' }));
		}

		/// <summary>
		/// Folders are reported breadth-first per level: every child of dir is added and raised
		/// before any of them is searched further.
		/// </summary>
		private void GetDirs(string dir, bool sub, List<string> dirs)
		{
			try
			{
				string[] list = Directory.GetDirectories(dir);
				foreach (string item in list)
				{
					dirs.Add(item);
					OnFileSearchEvent(new FileSearchEventArgs(rootDirectory, item, "", null));
				}

				if (sub)
				{
					foreach (string item in list)
					{
						GetDirs(item, sub, dirs);
					}
				}
			}
			catch (Exception ex)
			{
				// An unreadable folder raises an error event and is skipped, without stopping the
				// rest of the walk.
				OnFileSearchEvent(new FileSearchEventArgs(rootDirectory, dir, "", ex));
			}
		}
		private void GetFiles(string dir, bool sub, List<string> files)
		{
			if (sub)
			{
				// With sub set, the full folder tree is built first, so each folder is listed once
				// before any file is read.
				foreach (string item in GetDirectories(dir, sub))
				{
					try
					{
						string[] list = Directory.GetFiles(item);
						foreach (string file in list)
						{
							if (IsExtMatch(file))
							{
								files.Add(file);
								OnFileSearchEvent(new FileSearchEventArgs(rootDirectory, item, file, null));
								// A positive MaxFilesToRead stops the whole search once that many
								// matches are collected; zero or less means no limit.
								if (maxFileToRead > 0 && files.Count >= maxFileToRead) return;
							}
							// Sleep(0) yields the rest of the time slice so other ready threads
							// can run during long scans.
							Thread.Sleep(0);
						}
					}
					catch (Exception ex)
					{
						// The error event carries the subfolder that failed.
						OnFileSearchEvent(new FileSearchEventArgs(rootDirectory, item, "", ex));
					}
					Thread.Sleep(0);
				}
			}

			// The starting folder's own files are read last, after all subfolders when sub is set.
			try
			{
				string[] list = Directory.GetFiles(dir);
				foreach (string file in list)
				{
					if (IsExtMatch(file))
					{
						files.Add(file);
						OnFileSearchEvent(new FileSearchEventArgs(rootDirectory, dir, file, null));
						Thread.Sleep(0);
						if (maxFileToRead > 0 && files.Count >= maxFileToRead) return;
					}
				}
			}
			catch (Exception ex)
			{
				OnFileSearchEvent(new FileSearchEventArgs(rootDirectory, dir, "", ex));
			}
		}

		/// <summary>
		/// Gets or sets the max files to read.
		/// </summary>
		/// <value>The max files to read.</value>
		public int MaxFilesToRead
		{
			get { return this.maxFileToRead; }
			set { this.maxFileToRead = value; }
		}

		/// <summary>
		/// Gets or sets the root directory.
		/// </summary>
		/// <value>The root directory.</value>
		public string RootDirectory
		{
			get { return this.rootDirectory; }
			set { this.rootDirectory = value; }
		}

		/// <summary>
		/// Gets or sets the extension filter.
		/// </summary>
		/// <value>The extension filter.</value>
		public string ExtensionFilter
		{
			get
			{
				string result = "";
				foreach (string item in this.extensions)
				{
					result += item + ";";
				}
				// Entries are joined with ';', so the filter "TXT,doc" reads back as "txt;doc".
				result = result.Trim(new char[] { ';', ',' });
				return result;
			}
			set
			{
				// Setting replaces the whole list; empty entries from doubled or trailing
				// separators are dropped.
				if (value == null) throw new ArgumentNullException("value");
				this.extensions.Clear();
				extensions.AddRange(value.ToLower().Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}

		/// <summary>
		/// Gets the directories.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <param name="subdirectories">if set to <c>true</c> [subdirectories].</param>
		/// <returns>The list of directories.</returns>
		public string[] GetDirectories(string directory, bool subdirectories)
		{
			List<string> dirs = new List<string>();
			GetDirs(directory, subdirectories, dirs);
			return dirs.ToArray();
		}

		/// <summary>
		/// Gets the files.
		/// </summary>
		/// <param name="directory">The directory.</param>
		/// <param name="subdirectories">if set to <c>true</c> [subdirectories].</param>
		/// <returns>The list of files.</returns>
		public string[] GetFiles(string directory, bool subdirectories)
		{
			List<string> files = new List<string>();
			GetFiles(directory, subdirectories, files);
			return files.ToArray();
		}
	}

	/// <summary>
	/// The file search event args class
	/// </summary>
	public class FileSearchEventArgs : EventArgs
	{
		private string root;
		private string folder;
		private string file;
		private Exception error;

		internal FileSearchEventArgs(string root, string folder, string file, Exception ex)
		{
			this.file = file;
			this.folder = folder;
			this.error = ex;
			this.root = root;
		}

		/// <summary>
		/// Gets the root directory path.
		/// </summary>
		/// <value>The root directory path.</value>
		public string RootDirectoryPath
		{
			get { return root; }
		}

		/// <summary>
		/// Gets the directory path.
		/// </summary>
		/// <value>The directory path.</value>
		public string DirectoryPath
		{
			get { return folder; }
		}

		/// <summary>
		/// Gets the file path.
		/// </summary>
		/// <value>The file path.</value>
		public string FilePath
		{
			get { return file; }
		}

		/// <summary>
		/// Gets the error.
		/// </summary>
		/// <value>The error.</value>
		public Exception Error
		{
			get { return this.error; }
		}
		/// <summary>
		/// Gets a value indicating whether this instance is error.
		/// </summary>
		/// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
		public bool IsError
		{
			// A file or folder event has a null error; only a failed listing sets one.
			get { return error != null; }
		}
	}

}
