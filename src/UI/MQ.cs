/*
 * Pumps one message for the calling thread through user32. GetMessage waits until a message is
 * queued, while PeekMessage returns at once whether or not one is waiting. A message that is taken
 * is translated, so key presses also yield character messages, and is then dispatched to its
 * window procedure.
 */
using System;

namespace NETCommon.UI
{
  public class MQ
  {
    public struct MSG
    {
      public IntPtr hwnd;
      public uint message;
      public IntPtr wParam;
      public IntPtr lParam;
      public uint time;
      public POINT pt;
    }

    public struct POINT
    {
      public Int32 X;
      public Int32 Y;
    }

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern Int32 GetMessage(out MSG msg, IntPtr hwnd, uint min, uint max);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern Int32 DispatchMessage(ref MSG msg);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern Int32 TranslateMessage(ref MSG msg);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern int PeekMessage(out MSG msg, IntPtr hwnd, uint min, uint max, uint remove);

    public static void GetMessage()
    {
      MSG msg = new MSG();
      // Above zero means an ordinary message; zero (WM_QUIT) and -1 (error) skip dispatch.
      if (GetMessage(out msg, IntPtr.Zero, 0, 0) > 0)
      {
        TranslateMessage(ref msg);
        DispatchMessage(ref msg);
      }
    }

    public static void PeekMessage()
    {
      MSG msg = new MSG();
      // The last argument 1 is PM_REMOVE, so a message that is seen is also taken off the queue.
      if (PeekMessage(out msg, IntPtr.Zero, 0, 0, 1) > 0)
      {
        TranslateMessage(ref msg);
        DispatchMessage(ref msg);
      }
    }

  }
}
