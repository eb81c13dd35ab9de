/* Stand-in for Windows' user32.dll window calls, for Mono off Windows: the window manager is
 * the host's platform here. It holds the three calls VlcMediaPlay.Show makes, each answering
 * as Windows does on success; it moves no window. VLC_COM.dll.config maps user32.dll to it. */

int SetParent(int hWndChild, int hWndNewParent)
{
    return 0; /* the previous parent: none */
}

unsigned int SetWindowLong(int hwnd, int nIndex, int newLong)
{
    return 0; /* the previous value */
}

int MoveWindow(int hWnd, int x, int y, int nWidth, int nHeight, int bRepaint)
{
    return 1;
}
