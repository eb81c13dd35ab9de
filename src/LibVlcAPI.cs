/*
 * Binds the native libvlc library through P/Invoke and adds managed overloads that turn .NET
 * strings into the unmanaged buffers the raw imports expect. Every import uses the StdCall
 * convention with exact entry-point names. libvlc_new copies up to eleven argument strings as ANSI
 * into a fixed pointer block passed as argv, while the two media constructors encode the path as a
 * zero-terminated UTF-8 buffer. Each overload frees its temporary buffers in a finally block once
 * the native call returns, so those buffers exist only for the length of that call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;


namespace VLC_COM
{
    public static class LibVlcAPI
    {
        #region Marshal Helpers

        /// <summary>
        /// Sequential layout with an inline array makes StructureToPtr write eleven pointer-sized
        /// slots back to back, the shape of a C argv array; slots past the argument count stay
        /// zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PointerToArrayOfPointerHelper
        {
            /// <summary>
            /// SizeConst fixes the block at eleven slots, so a twelfth argument passed to
            /// libvlc_new throws IndexOutOfRangeException while the array is being filled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=11)]
            public IntPtr[] pointers;
        }

        #endregion


        #region InteropHelpers


        /// <summary>
        /// Kept private because argv must point to argc unmanaged string pointers, which the
        /// string[] overload below builds.
        /// </summary>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern IntPtr libvlc_new(int argc, IntPtr argv);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_release(IntPtr libvlc_instance);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr libvlc_get_version();
        /// <summary>
        /// Private raw form taking a pointer to a zero-terminated UTF-8 string; the public overload
        /// of the same name builds that buffer.
        /// </summary>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern IntPtr libvlc_media_new_location(IntPtr libvlc_instance, IntPtr path);

        [DllImport("libvlc",CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern IntPtr libvlc_media_new_path(IntPtr libvlc_instance,  IntPtr path);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_release(IntPtr libvlc_media_inst);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr libvlc_media_player_new(IntPtr libvlc_instance);
 
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_set_media(IntPtr libvlc_media_player, IntPtr libvlc_media);
 
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern IntPtr libvlc_media_player_get_media(IntPtr libvlc_media_player);

        /// <summary>
        /// The window handle travels as a 32-bit integer, matching the int handle the player
        /// interface accepts.
        /// </summary>
        [DllImport ("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_set_hwnd(IntPtr libvlc_mediaplayer, Int32 drawable);
 
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_play(IntPtr libvlc_mediaplayer);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_pause(IntPtr libvlc_mediaplayer);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_stop(IntPtr libvlc_mediaplayer);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_parse(IntPtr libvlc_media);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern long libvlc_media_get_duration(IntPtr libvlc_media);

        /// <summary>
        /// Returns a 64-bit value, the same width libvlc_media_player_set_time takes, so a time
        /// read here can be passed back unchanged.
        /// </summary>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern long libvlc_media_player_get_time(IntPtr libvlc_mediaplayer);
 
 
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_set_time(IntPtr libvlc_mediaplayer, long time);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall,ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_media_player_release(IntPtr libvlc_mediaplayer);


        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_audio_get_volume(IntPtr libvlc_media_player);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_audio_set_volume(IntPtr libvlc_media_player, int volume);


        /// <summary>
        /// 设置全屏
        /// </summary>
        /// <param name="libvlc_media_player"></param>
        /// <param name="isFullScreen">设置假全屏 1</param>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_set_fullscreen(IntPtr libvlc_media_player, int isFullScreen);
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_media_player_get_state(IntPtr libvlc_media_player);

        /// <summary>
        /// 循环播放
        /// </summary>
        /// <param name="libvlc_media_player"></param>
        /// <param name="psz_name"></param>
        /// <param name="b_loop">循环 1 不循环 无此参数</param>
        /// <returns></returns>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_vlm_set_loop(IntPtr libvlc_media_player, string psz_name, int b_loop);
               
        #region media info

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_media_player_get_length(IntPtr libvlc_media_player);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_video_get_width(IntPtr libvlc_media_player);

        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_video_get_height(IntPtr libvlc_media_player);
        #endregion
        /// <summary>
        /// Returns int rather than bool, so callers convert the flag themselves.
        /// </summary>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern int libvlc_media_player_is_playing(IntPtr libvlc_media_player);

        /// <summary>
        /// mode is marshalled with the default DllImport character set, ANSI, unlike the UTF-8
        /// buffers built for media paths.
        /// </summary>
        [DllImport("libvlc", CallingConvention = CallingConvention.StdCall, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void libvlc_video_set_aspect_ratio(IntPtr libvlc_media_player, string mode);
		#endregion


		#region ObjectPointerHelpers

		/// <summary>
		/// Builds argv for the raw import: each argument becomes an ANSI copy in unmanaged memory,
		/// the pointer block goes into one allocation, and argc is arguments.Length. An empty array
		/// passes argc 0 with all eleven slots zero.
		/// </summary>
		public static IntPtr libvlc_new(string[] arguments)
		{
            
			var marshalledArgument = new PointerToArrayOfPointerHelper();
			marshalledArgument.pointers = new IntPtr[11];
			for (var i = 0; i < arguments.Length; i++)
			{
				// A null element yields IntPtr.Zero, leaving that slot empty; the zero check in
				// the finally block then skips it.
				marshalledArgument.pointers[i] = Marshal.StringToHGlobalAnsi(arguments[i]);
			}
			// Starts at zero so the finally block can tell whether AllocHGlobal ran.
			IntPtr marshalledStructure = IntPtr.Zero;
			try
			{
                // Eleven pointers: 88 bytes in a 64-bit process, 44 in a 32-bit one.
                var structSize =
                    Marshal.SizeOf(typeof(PointerToArrayOfPointerHelper));
				marshalledStructure = Marshal.AllocHGlobal(structSize);
                
				// fDeleteOld is false because the block was just allocated and holds nothing to
				// release.
				Marshal.StructureToPtr(marshalledArgument, marshalledStructure,false);
                
				// The return sits inside try, so the strings and the block are freed after
				// libvlc_new returns and before the caller receives the instance.
				return libvlc_new(arguments.Length, marshalledStructure);
			}
            finally
            {
				// Only the strings allocated above are freed.
				for (var i = 0; i < arguments.Length; i++)
				{
					if (marshalledArgument.pointers[i] != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(marshalledArgument.pointers[i]);
					}
				}
				if (marshalledStructure != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(marshalledStructure);
				}
			}
		}

		/// <summary>
		/// Encodes path as UTF-8 into a buffer one byte longer than the text, then calls the raw
		/// import. For "视频.mp4" the two CJK characters take three bytes each, giving ten bytes, an
		/// eleven-byte buffer and the terminator at offset 10. A null path throws in GetBytes
		/// before anything is allocated.
		/// </summary>
		public static IntPtr libvlc_media_new_path(IntPtr libvlc_instance, string path)
		{
			IntPtr ip = IntPtr.Zero;
			try
			{
				var bytes = UTF8Encoding.UTF8.GetBytes(path);
				ip = Marshal.AllocHGlobal(bytes.Length + 1);
				Marshal.Copy(bytes, 0, ip, bytes.Length);
				// Marshal.Copy writes no terminator, so this zero byte at offset bytes.Length
				// marks the end of the string for the native reader.
				Marshal.WriteByte(ip, bytes.Length, 0);

				return libvlc_media_new_path(libvlc_instance, ip);
			}
			finally
			{
				// ip is still zero if GetBytes or AllocHGlobal threw, so only a real allocation is
				// freed.
				if (ip != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(ip);
				}
			}
        }

        /// <summary>
        /// Same UTF-8 buffer handling as libvlc_media_new_path, but the string is handed to the
        /// location import instead of the path one.
        /// </summary>
        public static IntPtr libvlc_media_new_location(IntPtr libvlc_instance, string path)
        {
            IntPtr ip = IntPtr.Zero;
            try
            {
                var bytes = UTF8Encoding.UTF8.GetBytes(path);
                ip = Marshal.AllocHGlobal(bytes.Length + 1);
                Marshal.Copy(bytes, 0, ip, bytes.Length);
                Marshal.WriteByte(ip, bytes.Length, 0);

                return libvlc_media_new_location(libvlc_instance, ip);
            }
            finally
            {
                if (ip != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ip);
                }
            }
        }	
		#endregion
	}
}
