/*
 * Exercises VlcPlayer directly on the clip from Media: each call returns a success flag and writes
 * its name and arguments into the ref msg argument, which the tests compare, and the same text is
 * looked for in the log. NewPlayer and Playing build a player in a known state. The tests then
 * poll GetState, GetPlayTime or the log through Media.WaitFor, because playback changes
 * asynchronously. GetState numbers follow libVLC's states: 3 playing, 4 paused, 5 stopped, 6
 * ended.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VLC_COM.Tests
{
    public class VlcPlayerTests
    {
        /// <summary>
        /// Shared by every call in a test; xUnit builds a new class instance for each test, so it
        /// starts empty each time.
        /// </summary>
        string msg = "";

        VlcPlayer NewPlayer()
        {
            var player = new VlcPlayer();
            Assert.True(player.SetVlcPlayer(ref msg));
            return player;
        }

        VlcPlayer Playing()
        {
            VlcPlayer player = NewPlayer();
            Assert.True(player.PlayFile(Media.Clip, ref msg));
            // Waits up to the default 5000 ms for state 3, so callers start from a player that is
            // already playing.
            Assert.True(Media.WaitFor(() => player.GetState(ref msg) == 3));
            return player;
        }

        [Fact]
        public void SetVlcPlayer_ASecondTimeReleasesTheOldPlayerAndStillPlays()
        {
            VlcPlayer player = NewPlayer();
            Assert.Equal("SetVlcPlayer", msg);
            // A second set-up on the same player must still succeed, and the play-time check below
            // shows that it still plays.
            Assert.True(player.SetVlcPlayer(ref msg));
            Assert.True(player.PlayFile(Media.Clip, ref msg));
            Assert.True(Media.WaitFor(() => player.GetPlayTime(ref msg) > 0));
            player.Stop(ref msg);
        }

        [Fact]
        public void PlayFile_PlaysAndReportsTheDuration()
        {
            VlcPlayer player = NewPlayer();
            Assert.True(player.PlayFile(Media.Clip, ref msg));
            Assert.Equal("PlayFile filePath=" + Media.Clip, msg);
            // The duration is checked only once play time has moved.
            Assert.True(Media.WaitFor(() => player.GetPlayTime(ref msg) > 0));
            // 75 frames at 25 fps make 3 s: Duration gives whole seconds, while GetDuration and
            // GetLength give 3000 milliseconds.
            Assert.Equal(3, player.Duration(ref msg));
            Assert.Equal(3000, player.GetDuration(ref msg));
            Assert.Equal(3000, player.GetLength(ref msg));
            player.Stop(ref msg);
        }

        [Fact]
        public void PauseToggles_StopStops_PlayRestartsTheLastFile()
        {
            VlcPlayer fresh = NewPlayer();
            // Play on a player that has never been given a file still reports success.
            Assert.True(fresh.Play(ref msg));

            VlcPlayer player = Playing();
            Assert.True(player.Pause(ref msg));
            Assert.True(Media.WaitFor(() => player.GetState(ref msg) == 4));
            Assert.False(player.IsPlayIng(ref msg));
            // A second Pause resumes, which is what the wait for state 3 checks.
            player.Pause(ref msg);
            Assert.True(Media.WaitFor(() => player.GetState(ref msg) == 3));
            Assert.True(player.Stop(ref msg));
            Assert.True(Media.WaitFor(() => player.GetState(ref msg) == 5));
            Assert.True(player.Play(ref msg));
            // After Stop, Play restarts the last file and reports the duration kept from it, 3 s,
            // with auto-play off.
            Assert.Equal("Play iB_AutoPlay=False Duration=3", msg);
            Assert.True(Media.WaitFor(() => player.GetState(ref msg) == 3 && player.GetPlayTime(ref msg) > 0));
            player.Stop(ref msg);
        }

        [Fact]
        public void SetPlayTime_MovesThePosition()
        {
            VlcPlayer player = Playing();
            // SetPlayTime takes seconds, so 1.5 is the middle of the clip.
            Assert.True(player.SetPlayTime(1.5, ref msg));
            // Playing returns near time 0, so reaching 1.5 s without the seek would take about 1.5
            // s; the 1000 ms bound lets only the seek pass.
            Assert.True(Media.WaitFor(() => player.GetPlayTime(ref msg) >= 1.5, 1000));
            player.Stop(ref msg);
        }

        [Fact]
        public void SetVolume_ReadsBack()
        {
            VlcPlayer player = Playing();
            Assert.True(player.SetVolume(40, ref msg));
            // The volume is read back at once, with no wait.
            Assert.Equal(40, player.GetVolume(ref msg));
            player.Stop(ref msg);
        }

        [Fact]
        public void GetWidthAndHeight_GiveTheClipsSize()
        {
            VlcPlayer player = Playing();
            // Width is polled rather than read once; after it reads 160, the height is read
            // directly and must be 120.
            Assert.True(Media.WaitFor(() => player.GetWidth(ref msg) == 160));
            Assert.Equal(120, player.GetHeight(ref msg));
            player.Stop(ref msg);
        }

        [Fact]
        public void GetStateAndIsPlayIng_FollowPlayAndTheEnd()
        {
            VlcPlayer player = Playing();
            Assert.True(player.IsPlayIng(ref msg));
            Assert.Equal("IsPlayIng PlayIng=True", msg);
            // The 3 s clip must reach state 6, ended, within 8000 ms, after which IsPlayIng turns
            // false.
            Assert.True(Media.WaitFor(() => player.GetState(ref msg) == 6, 8000));
            Assert.False(player.IsPlayIng(ref msg));
        }

        [Fact]
        public void DisplaySettings_ReturnTrueAndNameTheCall()
        {
            VlcPlayer player = NewPlayer();
            // A zero handle is accepted and echoed in msg.
            Assert.True(player.SetRenderWindow(0, ref msg));
            Assert.Equal("SetRenderWindow wndHandle=0", msg);
            using (var control = new Control())
            {
                // Only the return value is checked for a real handle, since the control is
                // disposed right after.
                Assert.True(player.SetRenderWindow((int)control.Handle, ref msg));
            }
            Assert.True(player.SetFullScreen(true, ref msg));
            Assert.Equal("SetFullScreen istrue=True", msg);
            Assert.True(player.Set_Aspect("16:9", ref msg));
            Assert.Equal("Set_Aspect mode=16:9", msg);
        }

        /// <summary>
        /// Runs once with SetAutoPlay and once with SetLoop, and both runs expect the same replay.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AutoPlayAndSetLoop_PlayTheFileAgainAtItsEnd(bool setLoop)
        {
            VlcPlayer player = NewPlayer();
            if (setLoop)
            {
                Assert.True(player.SetLoop(ref msg));
                Assert.Equal("SetLoop Loop=True", msg);
            }
            else
            {
                Assert.True(player.SetAutoPlay(true, ref msg));
            }
            long start = Media.LogLength();
            Assert.True(player.PlayFile(Media.Clip, ref msg));
            // At the clip's end a Play line with auto-play on must be logged; 8000 ms leaves room
            // for start-up plus the 3 s clip.
            Assert.True(Media.WaitFor(() => Media.LogSince(start).Contains("Play iB_AutoPlay=True Duration=3"), 8000));
            // A Stop line must also have been logged since start.
            Assert.Contains(" Stop" + Environment.NewLine, Media.LogSince(start));
            // Auto-play is turned off before the closing Stop.
            player.SetAutoPlay(false, ref msg);
            player.Stop(ref msg);
        }

        [Fact]
        public void AutoPlay_DoesNotReplayAFileWithNoDuration()
        {
            VlcPlayer player = NewPlayer();
            player.SetAutoPlay(true, ref msg);
            long start = Media.LogLength();
            // PlayFile on a missing file still returns true, and so does Play after it.
            Assert.True(player.PlayFile(Path.Combine(Path.GetTempPath(), "no_such_clip.y4m"), ref msg));
            Assert.True(player.Play(ref msg));
            // No Stop may appear in the log within 500 ms: a file with no duration is not
            // replayed.
            Assert.False(Media.WaitFor(() => Media.LogSince(start).Contains(" Stop"), 500));
            player.SetAutoPlay(false, ref msg);
            player.Stop(ref msg);
        }

        [Fact]
        public void Version_GivesLibVlcsVersion()
        {
            // libVLC 3.x version strings start with "3.".
            Assert.StartsWith("3.", NewPlayer().Version(ref msg));
        }

        [Fact]
        public void SetLog_AppendsALine_ButNotAnEmptyOne()
        {
            VlcPlayer player = NewPlayer();
            long start = Media.LogLength();
            // The line must end with a space, the text and a newline; what comes before the space
            // is not checked.
            Assert.True(player.SetLog("a line from the tests"));
            Assert.EndsWith(" a line from the tests" + Environment.NewLine, Media.LogSince(start));
            start = Media.LogLength();
            // An empty line is refused and writes nothing, so the log length is unchanged.
            Assert.False(player.SetLog(""));
            Assert.Equal(start, Media.LogLength());

            // A file named log leaves no room for the folder: the box is closed, the player still stops.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vlc_com_nolog")).FullName;
            File.WriteAllText(Path.Combine(dir, "log"), "");
            string cwd = Environment.CurrentDirectory;
            // A Windows Forms timer ticks through the message loop on this thread, so it can close
            // the box while the constructor waits on it; each tick closes only the first open
            // form.
            var close = new Timer { Interval = 200 };
            close.Tick += (sender, e) => { foreach (Form box in Application.OpenForms) { box.Close(); break; } };
            close.Start();
            try
            {
                // The constructor runs with dir as the current directory, where log is a file.
                Environment.CurrentDirectory = dir;
                player = new VlcPlayer();
            }
            finally
            {
                close.Stop();
                // Restored in finally, so later tests read the real log even if the constructor
                // throws.
                Environment.CurrentDirectory = cwd;
            }
            // The player built while the log folder could not be made must still stop.
            Assert.True(player.Stop(ref msg));
        }
    }
}
