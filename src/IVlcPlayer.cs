/*
 * Declares the operations a player wrapper exposes: initialisation, file playback, seeking,
 * volume, window and screen settings, and queries for time, size and state. Every member except
 * SetLog reports through a ref string msg alongside its bool, number or string result.
 */
using System;



namespace VLC_COM
{
    public interface IVlcPlayer
    {
        //播放器初始化 必须
        bool SetVlcPlayer(ref string msg);

        //获取当前媒体资源总时间
        double Duration(ref string msg);

        //获取当前播放进度
        double GetDuration(ref string msg);

        //获取当前时间
        double GetPlayTime(ref string msg);

        //获取当前音量
        int GetVolume(ref string msg);

        //暂停
        bool Pause(ref string msg);

        //播放
        bool PlayFile(string filePath, ref string msg);

        //全屏
        bool SetFullScreen(bool istrue, ref string msg);

        //设置跳转
        bool SetPlayTime(double seekTime, ref string msg);

        //渲染窗口
        bool SetRenderWindow(int wndHandle, ref string msg);

        //设置音量
        bool SetVolume(int volume, ref string msg);

        //停止
        bool Stop(ref string msg);

        //获取版本号
        string Version(ref string msg);

        //获取当前流状态
        int GetState(ref string msg);


        //设置循环播放
        bool SetLoop(ref string msg);


        //获取宽
        int GetWidth(ref string msg);

        //获取高
        int GetHeight(ref string msg);

        //是否播放中
        bool IsPlayIng(ref string msg);

        //播放
        bool Play(ref string msg);
        //设置屏显示
        bool Set_Aspect(string mode, ref string msg);

        /// <summary>
        /// Unlike the other members, msg is passed by value here, so nothing can be reported back
        /// through it.
        /// </summary>
        bool SetLog(string msg);

    }
}
