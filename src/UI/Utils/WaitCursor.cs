/*
 * Swaps a control's cursor for the wait cursor, then puts the saved one back on Restore or
 * Dispose; later calls do nothing.
 */
using System;
using System.Windows.Forms;

namespace NETCommon.UI.Utils
{
  public class WaitCursor : IDisposable
  {
    Control control;
    Cursor cursor;

    public WaitCursor(Control c)
    {
      this.control = c;
      cursor = c.Cursor;
      c.Cursor = Cursors.WaitCursor;
    }

    public void Restore()
    {
      if (cursor != null && control != null)
        control.Cursor = cursor;
      cursor = null;
      control = null;
    }

    public void Dispose()
    {
      Restore();
    }
  }
}
