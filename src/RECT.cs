/*
 * Rectangle stored as four int edges: left, top, right, bottom.
 */
using System.Windows.Forms;



namespace VLC_COM
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
