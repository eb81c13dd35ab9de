/*
 * Drives one libvlc instance and one media player through native calls. Each step reports through
 * a ref msg string that callers pass to SetLog, which appends timestamped lines to a daily file
 * under the working directory's log folder. SetVlcPlayer must run first, because the playback,
 * volume and size methods use the player handle it creates. PlayFile and Play read the media
 * duration into duration_ and, when auto-play is on, arm a form timer with it. On each tick the
 * timer stops and replays the media, which gives a loop; Pause and Stop halt that timer.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace VLC_COM
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("VLC_COM.VlcPlayer")]
    public class VlcPlayer : IVlcPlayer
    {
        #region 定义变量
        /// <summary>
        /// This is a Windows Forms timer, so ticks arrive on the thread's message loop; its
        /// Interval is set in milliseconds from the media duration.
        /// </summary>
        private Timer TimeLoop = new Timer();
        /// <summary>
        /// Both handles stay zero until SetVlcPlayer succeeds. Pause and Stop test the player
        /// handle, SetRenderWindow tests the instance handle, and the other calls hand the handles
        /// to libvlc as they are.
        /// </summary>
        private IntPtr libvlc_instance_ = IntPtr.Zero;
        private IntPtr libvlc_media_player_ = IntPtr.Zero;
        /// <summary>
        /// Holds milliseconds while a duration is being read and seconds afterwards: a read of
        /// 90500 becomes a timer interval of 90500 and then the value 90.5.
        /// </summary>
        private double duration_ = 0.0f;
        /// <summary>
        /// The timer callback reads this flag, and PlayFile and Play read it to decide whether to
        /// arm the timer.
        /// </summary>
        private bool iB_AutoPlay = false;
        /// <summary>
        /// Only stores the flag and returns it; the timer is armed on the next PlayFile or Play
        /// that reads a positive duration.
        /// </summary>
        public bool SetAutoPlay(bool abAuto, ref string msg)
        {
            iB_AutoPlay = abAuto;
            msg = "";
            msg = string.Format("SetAutoPlay AutoPlay={0}", abAuto);
            return iB_AutoPlay;
        }
        public bool GetAutoPlay()
        {
            return iB_AutoPlay;
        }
        #endregion

        #region 类初始化
        /// <summary>
        /// Carries the constructor's and the timer's own messages, kept apart from the msg strings
        /// that callers pass in.
        /// </summary>
        private string IStrMsg = "";
        private string IStrLogDir = "";
        private string IStrLogFile = "";
        //类初始化
        public VlcPlayer()
        {
            // A failure here is shown in a message box and swallowed, so the object can exist with
            // no log file and a timer that never ticks.
            try
            {
                // Based on the process working directory, not the assembly location, so the log
                // folder follows whatever directory the host starts in.
                IStrLogDir = System.Environment.CurrentDirectory + @"\log";
                Directory.CreateDirectory(IStrLogDir);
                // The date is taken once here, so an object that stays alive past midnight keeps
                // writing to the file named for its creation day.
                IStrLogFile = IStrLogDir + @"\VlcCom" + DateTime.Now.ToString("yyyyMMdd") + @".LOG";
                // Appending nothing creates the file if it is absent, without altering an existing
                // one.
                File.AppendAllText(IStrLogFile, "");

                IStrMsg = "VlcPlayer";
                SetLog(IStrMsg);

                // The timer starts disabled; only PlayFile or Play start it.
                TimeLoop.Tick += TimeLoop_Tick;
                TimeLoop.Enabled = false;

            }
            catch (Exception ex)
            {
                IStrMsg = string.Format("错误信息：VlcPlayer`VlcPlayer {0}。", ex.Message);
                MessageBox.Show(IStrMsg);
                return;
            }
        }

        /// <summary>
        /// Restarts the current media from the beginning: Stop halts the timer and the player, then
        /// Play starts playback and re-arms the timer with the freshly read duration. Once
        /// auto-play is turned off, ticks do nothing but the timer keeps running until something
        /// stops it.
        /// </summary>
        void TimeLoop_Tick(object sender, EventArgs e)
        {
            if (iB_AutoPlay)
            {
                Stop(ref IStrMsg);
                SetLog(IStrMsg);
                Play(ref IStrMsg);
                SetLog(IStrMsg);
            }
        }
        #endregion

        #region 接口实现
        /// <summary>
        /// 设置播放器
        /// </summary>
        /// <param name="msg">参数：信息变量</param>
        public bool SetVlcPlayer(ref string msg)
        {
            msg = "";
            msg = "SetVlcPlayer";

            //指定插件路径，在libvlc_new设置
            string iStrVlcPathPlugins = System.Environment.CurrentDirectory + "\\vlc\\plugins\\";

            //指定插件路径选项===重点===
            string Option_Plugins = "--plugin-path=" + iStrVlcPathPlugins;
            // These options go to libvlc_new. "-I dummy" selects the dummy interface module, and
            // the plugin path points libvlc at the plugins folder under the working directory.
            string[] Options = {
                                  "-I",                 //无界面
                                  "dummy" ,             //丢弃
                                  "--ignore-config",    //忽略配置
                                  "--no-video-title",   //无视频标题
                                  Option_Plugins        //指定插件路径
                              };

            try
            {
                // The nested try blocks let msg name which native call failed; any failure returns
                // false.
                try
                {
                    //释放对像
                    if (libvlc_instance_ != IntPtr.Zero)
                    {
                        LibVlcAPI.libvlc_release(libvlc_instance_);
                    }
                    if (libvlc_media_player_ != IntPtr.Zero)
                    {
                        LibVlcAPI.libvlc_media_player_release(libvlc_media_player_);
                    }

                    //新建vlc实例
                    libvlc_instance_ = LibVlcAPI.libvlc_new(Options);

                    //新建media_player
                    try
                    {
                        // The player is tied to the instance just created, so the two handles are
                        // replaced together.
                        libvlc_media_player_ = LibVlcAPI.libvlc_media_player_new(libvlc_instance_);
                    }
                    catch (Exception ex)
                    {
                        msg = string.Format("错误信息：SetVlcPlayer`libvlc_media_player_new {0}。", ex.Message);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    msg = string.Format("错误信息：SetVlcPlayer`libvlc_new {1} | {0}。", ex.Message,Options);
                    return false;
                }

            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：SetVlcPlayer {0}。", ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置播放窗口
        /// </summary>
        /// <param name="wndHandle">参数：播放器的窗口句柄variable of the video window handle.</param>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool SetRenderWindow(int wndHandle, ref string msg)
        {
            msg = "";
            msg = string.Format("SetRenderWindow wndHandle={0}", wndHandle);

            // When no instance exists or the handle is 0, nothing is bound, yet the method returns
            // true with the handle still in msg.
            if ((libvlc_instance_ != IntPtr.Zero) && (wndHandle != 0))
            {
                try
                {
                    // The handle goes to the player, which draws its video into that window.
                    LibVlcAPI.libvlc_media_player_set_hwnd(libvlc_media_player_, wndHandle);
                }
                catch (Exception ex)
                {
                    msg = string.Format("错误信息：SetRenderWindow`libvlc_media_player_set_hwnd {0}。", ex.Message);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 播放文件
        /// </summary>
        /// <param name="filePath">参数：文件路径file or network/local path.</param>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool PlayFile(string filePath, ref string msg)
        {
            // Stopping the timer first keeps a loop scheduled for the previous file from firing
            // during the new one.
            TimeLoop.Stop();
            msg = "";
            msg = string.Format("PlayFile filePath={0}", filePath);
            try
            {
                // The path is handed to libvlc as a local file path. If no media comes back,
                // nothing plays and the method still returns true.
                IntPtr media = LibVlcAPI.libvlc_media_new_path(libvlc_instance_, filePath);
                if (media != IntPtr.Zero)
                {
                    try
                    {
                        LibVlcAPI.libvlc_media_parse(media);
                        try
                        {
                            duration_ = LibVlcAPI.libvlc_media_get_duration(media);
                            // When the duration is not positive, no timer is armed and duration_
                            // keeps the raw value libvlc reported.
                            if (duration_ > 0.0f)
                            {
                                if (iB_AutoPlay)
                                {
                                    // Convert.ToInt32 rounds to the nearest millisecond. A
                                    // duration beyond int range throws OverflowException, which
                                    // the catch below reports as a duration error.
                                    TimeLoop.Interval = Convert.ToInt32(duration_);
                                    TimeLoop.Start();
                                }
                                // The value is converted to seconds only after the timer has been
                                // set in milliseconds.
                                duration_ = duration_ / 1000;
                            }

                            try
                            {
                                // The player keeps its own reference to the media, so releasing
                                // the local reference right after does not end playback.
                                LibVlcAPI.libvlc_media_player_set_media(libvlc_media_player_, media);
                                try
                                {
                                    LibVlcAPI.libvlc_media_release(media);
                                    try
                                    {
                                        LibVlcAPI.libvlc_media_player_play(libvlc_media_player_);
                                    }
                                    catch (Exception ex)
                                    {
                                        msg = string.Format("错误信息：PlayFile`libvlc_media_player_play {0}。", ex.Message);
                                        return false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    msg = string.Format("错误信息：PlayFile`libvlc_media_release A {0}。", ex.Message);
                                    return false;
                                }
                            }
                            catch (Exception ex)
                            {
                                msg = string.Format("错误信息：PlayFile`libvlc_media_player_set_media {0}。", ex.Message);
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            msg = string.Format("错误信息：PlayFile`libvlc_media_get_duration {0}。", ex.Message);
                            return false;
                        }

                    }
                    catch (Exception ex)
                    {
                        msg = string.Format("错误信息：PlayFile`libvlc_media_parse B {0}。", ex.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：PlayFile`libvlc_media_new_path {0}。", ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 暂停播放
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool Pause(ref string msg)
        {
            msg = "";
            msg = "Pause";

            // libvlc's pause toggles, so a second call resumes playback. Because the timer is
            // halted here, a resumed file no longer loops; only PlayFile or Play arm the timer
            // again.
            TimeLoop.Stop();

            if (libvlc_media_player_ != IntPtr.Zero)
            {
                try
                {
                    LibVlcAPI.libvlc_media_player_pause(libvlc_media_player_);

                }
                catch (Exception ex)
                {
                    msg = string.Format("错误信息：Pause`libvlc_media_player_pause {0}。", ex.Message);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool Stop(ref string msg)
        {
            msg = "";
            msg = "Stop";

            // The timer is stopped before the native stop, so a pending auto-play tick does not
            // restart playback afterwards.
            TimeLoop.Stop();

            if (libvlc_media_player_ != IntPtr.Zero)
            {
                try
                {
                    LibVlcAPI.libvlc_media_player_stop(libvlc_media_player_);
                }
                catch (Exception ex)
                {
                    msg = string.Format("错误信息：Stop`libvlc_media_player_stop {0}。", ex.Message);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 获取当前播放进度
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public double GetPlayTime(ref string msg)
        {
            msg = "";
            msg = "GetPlayTime";

            double dPlayTime = 0.0f;
            try
            {
                // libvlc returns milliseconds, and dividing by 1000d gives seconds, so 12345
                // becomes 12.345.
                dPlayTime = LibVlcAPI.libvlc_media_player_get_time(libvlc_media_player_) / 1000d;
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetPlayTime`libvlc_media_player_get_time {0}。", ex.Message);
                return dPlayTime;
            }
            return dPlayTime;
        }
        /// <summary>
        /// 设置播放进度
        /// </summary>
        /// <param name="seekTime">参数：播放进度variable seek time.</param>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool SetPlayTime(double seekTime, ref string msg)
        {
            msg = "";

            try
            {
                // Seconds are scaled to milliseconds and truncated, so 1.2345 becomes 1234.
                LibVlcAPI.libvlc_media_player_set_time(libvlc_media_player_, (long)(seekTime * 1000));
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：SetPlayTime`libvlc_media_player_set_time {0}。", ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取当前音量大小
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public int GetVolume(ref string msg)
        {
            msg = "";
            msg = "GetVolume";

            // If the call throws, the 0 set here is returned.
            int iVolume = 0;            
            try
            {
                iVolume = LibVlcAPI.libvlc_audio_get_volume(libvlc_media_player_);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetVolume`libvlc_audio_get_volume {0}。", ex.Message);
                return iVolume;
            }
            return iVolume;
        }
        /// <summary>
        /// 设置音量大小
        /// </summary>
        /// <param name="volume">参数：音量大小variable volume.</param>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool SetVolume(int volume, ref string msg)
        {
            msg = "";
            msg = string.Format("SetVolume volume={0}", volume);
            try
            {
                LibVlcAPI.libvlc_audio_set_volume(libvlc_media_player_, volume);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：SetVolume`libvlc_audio_set_volume {0}。", ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 设置当前全屏开关
        /// </summary>
        /// <param name="istrue">参数：全屏开关variable switch.</param>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool SetFullScreen(bool istrue, ref string msg)
        {
            msg = "";
            msg = string.Format("SetFullScreen istrue={0}", istrue);
            try
            {
                // The flag is sent as 1 or 0 together with the player handle.
                LibVlcAPI.libvlc_set_fullscreen(libvlc_media_player_, istrue ? 1 : 0);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：SetFullScreen`libvlc_set_fullscreen {0}。", ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取媒体长度
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public double Duration(ref string msg)
        {
            msg = "";
            msg = "Duration";

            // Returns the cached value without asking libvlc. It is in seconds after a positive
            // read by PlayFile or Play; otherwise it is 0 or the raw value libvlc reported.
            return duration_;
        }
        /// <summary>
        /// 获取版本
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public string Version(ref string msg)
        {
            string Version_ = "";
            try
            {
                // libvlc_get_version needs no instance, so this works before SetVlcPlayer; the
                // returned pointer is read as an ANSI string.
                Version_ = Marshal.PtrToStringAnsi(LibVlcAPI.libvlc_get_version());
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：Version`libvlc_get_version {0}。", ex.Message);
                return Version_;
            }
            msg = string.Format("Version Version={0}", Version_);
            return Version_;
        }
        /// <summary>
        /// 获取当前播放状态
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public int GetState(ref string msg)
        {
            msg = "";
            int state = 0;

            try
            {
                // Whatever it returns is passed through unchanged.
                state = LibVlcAPI.libvlc_media_player_get_state(libvlc_media_player_);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetState`libvlc_media_player_get_state {0}。", ex.Message);
                return state;
            }
            msg = string.Format("GetState State={0}", state);
            return state;
        }
        /// <summary>
        /// 设置循环
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool SetLoop(ref string msg)
        {
            msg = "";

            // Loops by the replay timer, as SetAutoPlay does.
            bool loop = SetAutoPlay(true, ref msg);
            // The result is always true, because SetAutoPlay returns the flag it was given.
            msg = string.Format("SetLoop Loop={0}", loop);
            return loop;
        }
        /// <summary>
        /// 获取宽度
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public int GetWidth(ref string msg)
        {
            msg = "";
            // Width and height are libvlc's values for the current video; 0 is returned when the
            // call throws.
            int width = 0;
            try
            {
                width = LibVlcAPI.libvlc_video_get_width(libvlc_media_player_);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetWidth`libvlc_video_get_width {0}。", ex.Message);
                return width;
            }
            msg = string.Format("GetWidth Width={0}", width);
            return width;
        }
        /// <summary>
        /// 获取高度
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public int GetHeight(ref string msg)
        {
            msg = "";
            int height = 0;

            try
            {
                height = LibVlcAPI.libvlc_video_get_height(libvlc_media_player_);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetWidth`libvlc_video_get_height {0}。", ex.Message);
                return height;
            }

            msg = string.Format("GetHeight Height={0}", height);
            return height;
        }
        /// <summary>
        /// 播放中
        /// </summary>
        /// <param name="msg">参数：信息变量string variable.</param>
        public bool IsPlayIng(ref string msg)
        {
            msg = "";
            bool isplaying = false;
            try
            {
                // libvlc reports playing as 1, and any other value counts as not playing.
                isplaying = (LibVlcAPI.libvlc_media_player_is_playing(libvlc_media_player_) == 1);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：IsPlayIng`libvlc_media_player_is_playing {0}。", ex.Message);
                return isplaying;
            }

            msg = string.Format("IsPlayIng PlayIng={0}", isplaying);
            return isplaying;
        }

        /// <summary>
        /// Resumes or restarts the player's current media, then re-reads its duration to re-arm the
        /// auto-play timer. The timer tick calls this after Stop, which makes playback start again
        /// from the beginning.
        /// </summary>
        public bool Play(ref string msg)
        {
            msg = "";
            try
            {
                LibVlcAPI.libvlc_media_player_play(libvlc_media_player_);
                try
                {
                    // This reads back the media set by the last PlayFile, so Play works as a
                    // restart of that file.
                    IntPtr media = LibVlcAPI.libvlc_media_player_get_media(libvlc_media_player_);
                    try
                    {
                        if (media != IntPtr.Zero)
                        {
                            // Parsing is skipped when the player has no media, which leaves
                            // duration_ unchanged.
                            LibVlcAPI.libvlc_media_parse(media);
                        }
                        try
                        {
                            if (media != IntPtr.Zero)
                            {
                                duration_ = LibVlcAPI.libvlc_media_get_duration(media);
                                // The media is parsed and measured before release, so duration_
                                // holds milliseconds again until the division below.
                                LibVlcAPI.libvlc_media_release(media);
                            }
                            if (duration_ > 0.0f)
                            {
                                if (iB_AutoPlay)
                                {
                                    TimeLoop.Interval = Convert.ToInt32(duration_);
                                    TimeLoop.Start();
                                }
                                duration_ = duration_ / 1000;
                            }
                        }
                        catch (Exception ex)
                        {
                            msg = string.Format("错误信息：Play`libvlc_media_get_duration {0}。", ex.Message);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = string.Format("错误信息：Play`libvlc_media_parse {0}。", ex.Message);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    msg = string.Format("错误信息：Play`libvlc_media_player_get_media {0}。", ex.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：Play`libvlc_media_player_play {0}。", ex.Message);
                return false;
            }
            // The timer is started again only when a positive duration was read above.
            if (iB_AutoPlay && duration_ > 0.0f)
            {
                TimeLoop.Start();
            }
            msg = string.Format("Play iB_AutoPlay={0} Duration={1}",iB_AutoPlay, duration_);
            return true;
        }

        public bool SetLog(string msg)
        {
            // An empty message is skipped and returns false. A null message passes this check and
            // then throws on msg.Length.
            if (msg == string.Empty)
            {
                return false;
            }

            if (msg.Length > 0)
            {
                // The file is opened and closed for each message, so each line is on disk as soon
                // as this returns. Each line starts with the time of day to the millisecond.
                using (StreamWriter writer = File.AppendText(IStrLogFile))
                {
                    writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
                    writer.Close();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public double GetLength(ref string msg)
        {
            msg = "GetLength";

            double length = 0.0f;

            try
            {
                // Returned as libvlc gives it, in milliseconds, unlike Duration, which gives
                // seconds.
                length = LibVlcAPI.libvlc_media_player_get_length(libvlc_media_player_);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetLength`libvlc_media_player_get_length {0}。", ex.Message);
                return length;
            }

            msg = string.Format("GetLength Length={0}", length);
            return length;
        }

        /// <summary>
        /// Parses the player's current media on each call and returns its raw duration in
        /// milliseconds. It returns 0 when there is no media or a call throws.
        /// </summary>
        public double GetDuration(ref string msg)
        {
            msg = "GetDuration";

            double dTime = 0.0f;

            try
            {
                IntPtr media = LibVlcAPI.libvlc_media_player_get_media(libvlc_media_player_);
                if (media != IntPtr.Zero)
                {
                    try
                    {
                        LibVlcAPI.libvlc_media_parse(media);
                        try
                        {
                            dTime = LibVlcAPI.libvlc_media_get_duration(media);
                            LibVlcAPI.libvlc_media_release(media);
                        }
                        catch (Exception ex)
                        {
                            msg = string.Format("错误信息：GetDuration`libvlc_media_get_duration {0}。", ex.Message);
                            return dTime;
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = string.Format("错误信息：GetDuration`libvlc_media_parse {0}。", ex.Message);
                        return dTime;
                    }
                }
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetDuration`libvlc_media_player_get_media {0}。", ex.Message);
                return dTime;
            }
            msg = string.Format("GetDuration Duration={0}", dTime);
            return dTime;
        }

        public bool Set_Aspect(string mode, ref string msg)
        {
            msg = "";

            msg = string.Format("Set_Aspect mode={0}", mode);
            try
            {
                // The mode string goes straight to libvlc as an aspect ratio such as "16:9".
                LibVlcAPI.libvlc_video_set_aspect_ratio(libvlc_media_player_, mode);
            }
            catch (Exception ex)
            {
                msg = string.Format("错误信息：GetDuration`libvlc_media_player_get_media {0}。", ex.Message);
                return false;
            }
            return true;
        }
        #endregion
    }
}
