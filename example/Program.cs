using System;
using System.Windows.Forms;
using VLC_COM;

// The COM host's part: a window whose handle is handed to VlcMediaPlay, which plays the file
// given on the command line into it.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var form = new Form { Text = "VLC_COM", Width = 660, Height = 520 };
        var player = new VlcMediaPlay();
        player.Show((int)form.Handle, 10, 10, 640, 480);
        player.SetMedia(args[0]);
        player.Play();
        Console.WriteLine(player.Version());
        form.FormClosed += (s, e) => player.Stop();
        Application.Run(form);
    }
}
