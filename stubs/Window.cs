// Our own stand-in binding of the SFML members the game calls (namespace SFML.Window),
// handing the work on to Debian's CSFML 2.5 (libcsfml-window / libcsfml-graphics) through DllImport.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SFML.Window
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2f operator +(Vector2f a, Vector2f b) => new Vector2f(a.X + b.X, a.Y + b.Y);
        public static Vector2f operator -(Vector2f a, Vector2f b) => new Vector2f(a.X - b.X, a.Y - b.Y);
        public static Vector2f operator *(Vector2f v, float f) => new Vector2f(v.X * f, v.Y * f);
        public static Vector2f operator *(float f, Vector2f v) => new Vector2f(v.X * f, v.Y * f);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2i
    {
        public int X;
        public int Y;

        public Vector2i(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2u
    {
        public uint X;
        public uint Y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VideoMode
    {
        public uint Width;
        public uint Height;
        public uint BitsPerPixel;

        public VideoMode(uint width, uint height, uint bpp)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bpp;
        }

        public bool IsValid() => sfVideoMode_isValid(this) != 0;

        public static VideoMode DesktopMode => sfVideoMode_getDesktopMode();

        public static VideoMode[] FullscreenModes
        {
            get
            {
                UIntPtr count;
                IntPtr ptr = sfVideoMode_getFullscreenModes(out count);
                var modes = new VideoMode[(int)count];
                int size = Marshal.SizeOf(typeof(VideoMode));
                for (int i = 0; i < modes.Length; i++)
                    modes[i] = (VideoMode)Marshal.PtrToStructure(ptr + i * size, typeof(VideoMode));
                return modes;
            }
        }

        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern VideoMode sfVideoMode_getDesktopMode();
        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfVideoMode_getFullscreenModes(out UIntPtr count);
        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfVideoMode_isValid(VideoMode mode);
    }

    /// <summary>
    /// Only Default and Fullscreen are defined here; SFML.Net's Styles also has None, Titlebar,
    /// Resize and Close.
    /// </summary>
    [Flags]
    public enum Styles : uint
    {
        Default = 7,
        Fullscreen = 8,
    }

    /// <summary>Base of RenderWindow; only named as the parameter type of Mouse.GetPosition.</summary>
    public class Window
    {
        /// <summary>
        /// This stub Window only carries a native pointer and cannot be created outside the
        /// assembly, unlike SFML.Net's Window, which opens a native window and exposes its events
        /// and properties.
        /// </summary>
        internal IntPtr CPointer;

        internal Window() { }
    }

    public static class Keyboard
    {
        // sfKeyCount in CSFML 2.5
        const int KeyCount = 101;

        /// <summary>
        /// Only the keys listed are named here, while SFML.Net's Keyboard.Key names every key code
        /// below KeyCount.
        /// </summary>
        public enum Key
        {
            A = 0, C = 2, D = 3, Q = 16, R = 17, S = 18, V = 21, W = 22,
            Num0 = 26, Num1 = 27, Num2 = 28, Num3 = 29, Num4 = 30,
            Num5 = 31, Num6 = 32, Num7 = 33, Num8 = 34, Num9 = 35,
            Escape = 36, LControl = 37, LShift = 38, LAlt = 39,
            RControl = 41, RShift = 42, RAlt = 43,
            Tilde = 54, Equal = 55, Dash = 56, Space = 57, Return = 58,
            Back = 59, BackSpace = 59,
            End = 63, Home = 64, Delete = 66, Add = 67, Subtract = 68,
            Left = 71, Right = 72, Up = 73, Down = 74,
            Numpad0 = 75, Numpad1 = 76, Numpad2 = 77, Numpad3 = 78, Numpad4 = 79,
            Numpad5 = 80, Numpad6 = 81, Numpad7 = 82, Numpad8 = 83, Numpad9 = 84,
            F11 = 95,
        }

        public static bool IsKeyPressed(Key key)
        {
            int code = (int)key;
            if (code < 0 || code >= KeyCount)
                return false;
            return sfKeyboard_isKeyPressed(code) != 0;
        }

        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfKeyboard_isKeyPressed(int key);
    }

    public static class Mouse
    {
        // sfMouseButtonCount in CSFML 2.5
        const int ButtonCount = 5;

        public enum Button
        {
            Left = 0, Right = 1, Middle = 2, XButton1 = 3, XButton2 = 4,
        }

        public static Vector2i GetPosition(Window relativeTo) => sfMouse_getPositionRenderWindow(relativeTo.CPointer);

        public static bool IsButtonPressed(Button button)
        {
            int b = (int)button;
            if (b < 0 || b >= ButtonCount)
                return false;
            return sfMouse_isButtonPressed(b) != 0;
        }

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2i sfMouse_getPositionRenderWindow(IntPtr relativeTo);
        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfMouse_isButtonPressed(int button);
    }

    public static class Joystick
    {
        /// <summary>
        /// Only X and Y exist here; SFML.Net's Joystick.Axis also has Z, R, U, V, PovX and PovY.
        /// </summary>
        public enum Axis
        {
            X = 0,
            Y = 1,
        }

        public static void Update() => sfJoystick_update();
        public static bool IsConnected(uint joystick) => sfJoystick_isConnected(joystick) != 0;
        public static bool IsButtonPressed(uint joystick, uint button) => sfJoystick_isButtonPressed(joystick, button) != 0;

        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfJoystick_update();
        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfJoystick_isConnected(uint joystick);
        [DllImport(Lib.Window, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfJoystick_isButtonPressed(uint joystick, uint button);
    }

    public class MouseWheelEventArgs : EventArgs
    {
        public int Delta;
    }

    public class TextEventArgs : EventArgs
    {
        public string Unicode;
    }

    public class JoystickMoveEventArgs : EventArgs
    {
        public uint JoystickId;
        public Joystick.Axis Axis;
        public float Position;
    }

    /// <summary>Library names (mapped to the versioned .so files by SFML.dll.config) and string marshalling.</summary>
    internal static class Lib
    {
        public const string Graphics = "csfml-graphics";
        public const string Window = "csfml-window";
        public const string Audio = "csfml-audio";

        /// <summary>A string as null-terminated UTF-32 code points (sfUint32*).</summary>
        public static uint[] ToUtf32(string s)
        {
            var list = new List<uint>((s ?? "").Length + 1);
            if (s != null)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                    {
                        list.Add((uint)char.ConvertToUtf32(s[i], s[i + 1]));
                        i++;
                    }
                    else
                        list.Add(s[i]);
                }
            }
            list.Add(0);
            return list.ToArray();
        }

        /// <summary>A null-terminated UTF-32 string from native memory.</summary>
        public static string FromUtf32(IntPtr ptr)
        {
            var sb = new StringBuilder();
            if (ptr == IntPtr.Zero)
                return "";
            for (int offset = 0; ; offset += 4)
            {
                uint cp = (uint)Marshal.ReadInt32(ptr, offset);
                if (cp == 0)
                    break;
                AppendCodePoint(sb, cp);
            }
            return sb.ToString();
        }

        public static void AppendCodePoint(StringBuilder sb, uint cp)
        {
            if (cp <= 0x10FFFF && (cp < 0xD800 || cp > 0xDFFF))
                sb.Append(char.ConvertFromUtf32((int)cp));
        }

        /// <summary>A file path as a null-terminated UTF-8 byte string.</summary>
        public static byte[] ToUtf8(string s)
        {
            var bytes = Encoding.UTF8.GetBytes(s ?? "");
            var result = new byte[bytes.Length + 1];
            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            return result;
        }
    }
}
