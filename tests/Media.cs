using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace VLC_COM.Tests
{
    /// <summary>
    /// The tests' clip, their bounded waits and the log they read.
    /// </summary>
    static class Media
    {
        /// <summary>
        /// A 3 s YUV4MPEG2 clip, 160x120: 75 frames at 25 fps.
        /// </summary>
        public static readonly string Clip = WriteClip();

        static string WriteClip()
        {
            string path = Path.Combine(Path.GetTempPath(), "vlc_com_clip.y4m");
            using (var file = File.Create(path))
            {
                byte[] header = System.Text.Encoding.ASCII.GetBytes("YUV4MPEG2 W160 H120 F25:1 Ip A1:1 C420jpeg\n");
                file.Write(header, 0, header.Length);
                for (int i = 0; i < 75; i++)
                {
                    file.Write(System.Text.Encoding.ASCII.GetBytes("FRAME\n"), 0, 6);
                    byte[] frame = new byte[160 * 120 * 3 / 2];
                    for (int j = 0; j < frame.Length; j++)
                    {
                        frame[j] = (byte)(j < 160 * 120 ? i * 3 : 128);
                    }
                    file.Write(frame, 0, frame.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// Pumps the message loop until done() holds, for at most ms milliseconds.
        /// </summary>
        public static bool WaitFor(Func<bool> done, int ms = 5000)
        {
            DateTime until = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                if (DateTime.Now > until)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static string LogFile
        {
            get { return Path.Combine(Environment.CurrentDirectory, "log", "VlcCom" + DateTime.Now.ToString("yyyyMMdd") + ".LOG"); }
        }

        public static long LogLength()
        {
            return File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
        }

        /// <summary>
        /// What was appended to the log since it was start bytes long.
        /// </summary>
        public static string LogSince(long start)
        {
            using (var file = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Seek(start, SeekOrigin.Begin);
                return new StreamReader(file).ReadToEnd();
            }
        }
    }
}
