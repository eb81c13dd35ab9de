/*
 * Exposes a COM-creatable player that embeds video in a host window given by its handle. The
 * constructor creates a VlcPlayer, sets up libvlc and turns fullscreen on. Show then reparents a
 * UC_VLC window into the host and points rendering at it. SetMedia stores a path, and Play hands
 * that path to PlayFile. Most steps pass the shared iSMsg through the player and log it with
 * SetLog.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace VLC_COM
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("VLC_COM.VlcMediaPlay")]

    public class VlcMediaPlay
    {

        /// <summary>
        /// Index values for the window-long functions; Show passes GWL_STYLE.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const int GWL_USERDATA = -21;
        public const int GWL_ID = -12;
        public const int DWL_MSGRESULT = 0;
        public const int DWL_DLGPROC = 4;
        public const int DWL_USER = 8;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_BORDER = 0x800000;

        private IVlcPlayer iVlcPlay;

        [DllImport("User32.dll", EntryPoint = "SetParent")]
        public static extern int SetParent(int hWndChild, int hWndNewParent);
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint SetWindowLong(int hwnd, int nIndex, int newLong);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int MoveWindow(int hWnd, int x, int y, int nWidth, int nHeight, bool BRePaint);
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern int GetWindowRect(IntPtr hWnd, out RECT lpRect);
        [DllImport("user32.dll")]
        public static extern int GetClientRect(IntPtr hWnd, out RECT lpRect);

        private UC_VLC iUc_Vlc;
        /// <summary>
        /// This is static, so the last Show call from any instance decides its value.
        /// </summary>
        public static RECT iRECT_MEDIA;
        string iSMediaFileName = ""; 
        string iSMsg = "";


        public VlcMediaPlay()
        {
            iVlcPlay = new VlcPlayer();
            iUc_Vlc = new UC_VLC();
            iVlcPlay.SetVlcPlayer(ref iSMsg);
            iVlcPlay.SetLog(iSMsg);
            iVlcPlay.SetFullScreen(true, ref iSMsg);
            iVlcPlay.SetLog(iSMsg);
        }

        /// <summary>
        /// Coordinates are relative to the host's client area. For top 10, left 20, width 640 and
        /// height 480, the stored rectangle gets right 660 and bottom 490.
        /// </summary>
        public bool Show(int _handle, int _top, int _left, int _width, int _height)
        {
            iRECT_MEDIA.top = _top;
            iRECT_MEDIA.left = _left;
            iRECT_MEDIA.right = _left + _width;
            iRECT_MEDIA.bottom = _top + _height;
            iUc_Vlc.IParentHandle = new IntPtr(_handle);

            SetParent((int)iUc_Vlc.Handle, _handle);
            // Replaces the whole style with WS_VISIBLE alone, which drops any caption or border
            // bits the window had.
            SetWindowLong((int)iUc_Vlc.Handle, GWL_STYLE, WS_VISIBLE);
            MoveWindow((int)iUc_Vlc.Handle, _left, _top, _width, _height, true);

            // Rendering is bound to the reparented window's handle after it has been moved into
            // place.
            iVlcPlay.SetRenderWindow((int)iUc_Vlc.Handle,ref iSMsg);
            iVlcPlay.SetLog(iSMsg);
            return true;
        }

        public bool SetMedia(string filename)
        {
            iSMediaFileName = filename;
            return true;
        }
        public bool Play()
        {
            // Uses whatever SetMedia stored; before any SetMedia call this is the empty path.
            iVlcPlay.PlayFile(iSMediaFileName, ref iSMsg);
            iVlcPlay.SetLog(iSMsg);
            return true;
        }

        public bool Stop()
        {
            iVlcPlay.Stop(ref iSMsg);
            return true;
        }

        public string Version()
        {
            return iVlcPlay.Version(ref iSMsg);           
        }
    }
}
