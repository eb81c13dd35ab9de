/*
 * Drives VlcMediaPlay the way a COM host does: Show embeds it in a form's handle, then SetMedia
 * and Play start the shared clip, and the checks read only this test's log lines.
 */
using System.Windows.Forms;
using Xunit;

namespace VLC_COM.Tests
{
    public class VlcMediaPlayTests
    {
        [Fact]
        public void Show_EmbedsThePlayer_ThatPlaysTheMedia()
        {
            using (var form = new Form())
            {
                long start = Media.LogLength();
                var media = new VlcMediaPlay();
                Assert.True(media.Show((int)form.Handle, 10, 10, 320, 240));
                // The [1-9] rules out wndHandle=0, so Show has to pass on a real window handle.
                Assert.Matches("SetRenderWindow wndHandle=[1-9]", Media.LogSince(start));
                Assert.True(media.SetMedia(Media.Clip));
                Assert.True(media.Play());
                Assert.Contains("PlayFile filePath=" + Media.Clip, Media.LogSince(start));
                Assert.StartsWith("3.", media.Version());
                Assert.True(media.Stop());
            }
        }
    }
}
