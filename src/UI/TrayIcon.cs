/*
 * Wraps a NotifyIcon as a designer-usable component that links a tray icon to a form. Once Form is
 * set, minimizing that form hides it through FormSizeChangedHandler. Double-clicking the icon or
 * choosing the built-in Open menu item calls ProcessClick, which shows, restores and activates the
 * form again. Exceptions from handlers of the two public events are swallowed. Dispose hides and
 * releases the icon.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NETCommon.UI
{
	public class TrayIcon : System.ComponentModel.Component
	{
    #region Class data
		private NotifyIcon nif;
		private Form frm;
    #endregion

    public event EventHandler<EventArgs> BeforeDisplayed;

    protected virtual void OnBeforeDisplayed(EventArgs e)
    {
      try
      {
        if (BeforeDisplayed != null)
        {
          this.BeforeDisplayed(this, e);
        }
      }
      catch
      {
      }
    }
    
    public event EventHandler DoubleClick;

    protected virtual void OnDoubleClick(EventArgs e)
    {
      try
      {
        if (DoubleClick != null)
        {
          this.DoubleClick(this, e);
        }
      }
      catch
      {
      }
    }
    
    /// <summary>
    /// Only the minimized state hides the form, so minimizing sends it to the tray; restoring or
    /// resizing leaves it alone.
    /// </summary>
    private void FormSizeChangedHandler(object sender, EventArgs e)
    {
      if (frm == null)
        return;

      if (frm.WindowState == FormWindowState.Minimized)
      {
        frm.Visible = false;
      }
    }

    /// <summary>
    /// Display form and set it at the top of the windows
    /// </summary>
    public void ProcessClick()
    {
      if (frm == null)
        return;

      // A form that is already visible only needs to come to the front.
      if (frm.Visible)
      {
        frm.Activate();
        frm.Refresh();
      }
      else
      {
        // Visibility is set before the window state, so the form comes back restored and not
        // minimized. The handler is off meanwhile: showing a minimized form may raise SizeChanged
        // (Mono does), and the handler would hide it again.
        frm.SizeChanged -= FormSizeChangedHandler;
        frm.Visible = true;
        frm.WindowState = FormWindowState.Normal;
        frm.SizeChanged += FormSizeChangedHandler;
        frm.Activate();
        frm.Refresh();
      }
    }

		public TrayIcon()
		{
			nif = new NotifyIcon();
			nif.MouseDoubleClick += ((a, b) => 
				{
          ProcessClick();
          this.OnDoubleClick(new EventArgs());
				});
			// The icon shows as soon as the component is built, before Icon or Text may be set.
			nif.Visible = true;
			
			// Default menu with a single Open entry; assigning ContextMenuStrip replaces it
			// entirely.
			nif.ContextMenuStrip = new ContextMenuStrip();
			nif.ContextMenuStrip.Items.Add("Open", null, ((a,b) =>
    {
      ProcessClick();
    }));
		}

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Form Form
    {
      get
      {
        return frm;
      }
      set
      {
        // Assigning a non-null form hooks minimize-to-tray at once; null only clears the
        // reference.
        frm = value;
        if (frm != null)
        {
          frm.SizeChanged += new EventHandler(FormSizeChangedHandler);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Text
		{
			get
			{
				return nif.Text;
			}
			set
			{
				// The tooltip keeps at most 60 characters: a 75-character value keeps its first
				// 60, and null or empty becomes an empty string.
				if (!string.IsNullOrEmpty(value))
					nif.Text = value.Substring(0, Math.Min(60, value.Length));
				else
					nif.Text = "";
			}
		}

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Icon Icon
    {
      get
      {
        return nif.Icon;
      }
      set
      {
        nif.Icon = value;
      }
    }
    
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ContextMenuStrip ContextMenuStrip
    {
      get
      {
        return nif.ContextMenuStrip;
      }
      set
      {
        nif.ContextMenuStrip = value;
      }
    }
  
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (nif != null)
        {
          // Hiding before disposing takes the icon off the tray. Errors are swallowed and the
          // field is nulled in finally, so a later Dispose skips this block.
          nif.Visible = false;
          nif.Dispose();
        }
      }
      catch
      {
      }
      finally
      {
        nif = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The underlying NotifyIcon, or null once Dispose has run.
    /// </summary>
    public NotifyIcon Nif
    {
      get
      {
        return nif;
      }
    }
    
	}
}
