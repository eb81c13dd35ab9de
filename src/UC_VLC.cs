using System;
using System.Windows.Forms;

namespace VLC_COM
{
    /// <summary>
    /// The control that VlcMediaPlay reparents into the host's window; its handle is libVLC's
    /// render window.
    /// </summary>
    public class UC_VLC : UserControl
    {
        public IntPtr IParentHandle { get; set; }
    }
}
