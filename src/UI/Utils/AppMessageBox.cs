/*
 * Static helpers show standard message boxes under one shared caption, which is set through
 * Caption and kept in the title field. Each helper picks the buttons and icon for its kind of
 * message. They all go through DisplayMessage, which puts the arguments into MessageBox.Show's
 * text-then-caption order.
 */
using System;
using System.Windows.Forms;

namespace NETCommon.UI.Utils
{
  /// <summary>
  /// Allows to display a standard application message box using its title.
  /// </summary>
  public static class AppMessageBox
  {
    public static string Caption
    {
      get
      {
        return title;
      }
      set
      {
        title = value;
      }
    }

    public static DialogResult DisplayMessage(string title, string text, MessageBoxButtons buttons,
      MessageBoxIcon icons)
    {
      return MessageBox.Show(text, title, buttons, icons);
    }

    /// <summary>
    /// Starts empty, so boxes have no caption until Caption is set; shared by every caller.
    /// </summary>
    static string title = "";

    public static DialogResult DisplayMessage(string message)
    {
      return DisplayMessage(title, message, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static void DisplayWarning(string warning)
    {
      DisplayMessage(title, warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static System.Windows.Forms.DialogResult AskYesNo(string question)
    {
      return DisplayMessage(title, question, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public static void DisplayError(string error)
    {
      DisplayMessage(title, error, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void DisplayError(Exception ex)
    {
      DisplayError(ex.Message);
    }

    public static void DisplayError(string error, Exception ex)
    {
      // A blank line separates the caller's text from the text built by
      // NETCommon.Utils.GetExceptionMessage.
      DisplayError(error + "\r\n\r\n" + NETCommon.Utils.GetExceptionMessage(ex));
    }
  }
}
