/*
 * Shows the standard open, save and folder dialogs modally and reduces each result to plain
 * strings. Null arguments keep the dialog's own defaults, and the shorter overloads pass null, or
 * an empty folder, down to the full versions. Cancelling gives an empty array from
 * GetOpenFileNames and an empty string from every other method, so callers test for empty, not
 * null. Each dialog is disposed when its method returns.
 */
using System.Windows.Forms;

namespace NETCommon.UI.Utils
{
  public static class FileFolderSelection
  {
    public static string[] GetOpenFileNames(string filter, string initialFolder, string initialFileName,
      bool multiselect)
    {
      using OpenFileDialog openDlg = new OpenFileDialog();
      openDlg.Multiselect = multiselect;
      if (initialFolder != null)
      {
        openDlg.InitialDirectory = initialFolder;
      }
      if (initialFileName != null)
      {
        openDlg.FileName = initialFileName;
      }

      if (filter != null)
        openDlg.Filter = filter;

      if (openDlg.ShowDialog() != DialogResult.OK)
      {
        return new string[] {};
      }
      // One path when multiselect is false, possibly several when it is true.
      return openDlg.FileNames;
    }

    public static string GetOpenFileName(string filter, string initialFolder, string initialFileName)
    {
      string[] files = GetOpenFileNames(filter, initialFolder, initialFileName, false);
      // Multiselect is off, so at most one path comes back.
      if (files.Length > 0)
        return files[0];
      else
        return "";
    }

    public static string GetOpenFileName(string filter, string initialFolder)
    {
      return GetOpenFileName(filter, initialFolder, null);
    }

    public static string GetOpenFileName(string filter)
    {
      return GetOpenFileName(filter, null);
    }

    public static string GetOpenFileName()
    {
      return GetOpenFileName(null);
    }
    
    public static string GetSaveFileName(string filter, string initialFolder, string initialFileName)
    {
      using SaveFileDialog saveDlg = new SaveFileDialog();
      {
        // These braces only group the setup. The using declaration keeps saveDlg alive until the
        // method ends, so ShowDialog below still works on an undisposed dialog.
        if (filter != null)
          saveDlg.Filter = filter;
        if (initialFolder != null)
        {
          saveDlg.InitialDirectory = initialFolder;
        }
        if (initialFileName != null)
        {
          saveDlg.FileName = initialFileName;
        }
      }

      if (saveDlg.ShowDialog() != DialogResult.OK)
      {
        return "";
      }
      // A save dialog yields one chosen name, taken from FileNames[0].
      return saveDlg.FileNames[0];
    }

    public static string GetSaveFileName(string filter, string initialFolder)
    {
      return GetSaveFileName(filter, initialFolder, null);
    }

    public static string GetSaveFileName(string filter)
    {
      return GetSaveFileName(filter, null);
    }

    public static string GetSaveFileName()
    {
      return GetSaveFileName(null);
    }
    
    public static string SelectFolder(string initialFolder)
    {
      using FolderBrowserDialog folderDlg = new FolderBrowserDialog();

      // Empty is treated like null and keeps the dialog's default start path; SelectFolder()
      // relies on this by passing an empty string.
      if (initialFolder != null && initialFolder != "")
      {
        folderDlg.SelectedPath = initialFolder;
      }
      if (folderDlg.ShowDialog() != DialogResult.OK)
      {
        return "";
      }
      return folderDlg.SelectedPath;
    }

    public static string SelectFolder()
    {
      return SelectFolder("");
    }
  }
}
