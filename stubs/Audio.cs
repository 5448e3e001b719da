// Our own stand-in binding of the SFML members the game calls (namespace SFML.Audio),
// handing the work on to Debian's CSFML 2.5 (libcsfml-audio) through DllImport.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SFML.Window;

namespace SFML.Audio
{
    /// <summary>
    /// Native audio objects still alive when the process exits are destroyed on ProcessExit, sounds and
    /// music before buffers, so that SFML closes the OpenAL device before Mono unloads the native
    /// libraries; otherwise OpenAL's mixer thread keeps running in unloaded code and the exit crashes.
    /// </summary>
    internal static class AudioLifetime
    {
        static readonly object sync = new object();
        static readonly Dictionary<IntPtr, KeyValuePair<int, Action<IntPtr>>> live =
            new Dictionary<IntPtr, KeyValuePair<int, Action<IntPtr>>>();

        static AudioLifetime()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => DestroyAll();
        }

        /// <summary>Registers a native object; order 0 is destroyed before order 1 at exit.</summary>
        public static void Add(IntPtr ptr, int order, Action<IntPtr> destroy)
        {
            lock (sync)
                live[ptr] = new KeyValuePair<int, Action<IntPtr>>(order, destroy);
        }

        /// <summary>Destroys a native object unless the exit cleanup already did.</summary>
        public static void Release(IntPtr ptr)
        {
            KeyValuePair<int, Action<IntPtr>> entry;
            lock (sync)
            {
                if (!live.TryGetValue(ptr, out entry))
                    return;
                live.Remove(ptr);
            }
            entry.Value(ptr);
        }

        static void DestroyAll()
        {
            lock (sync)
            {
                // Sounds and music (order 0) are destroyed before buffers (order 1), and then the
                // map is emptied. A finalizer that runs afterwards therefore finds nothing in
                // Release and frees nothing twice.
                for (int order = 0; order <= 1; order++)
                    foreach (var pair in live)
                        if (pair.Value.Key == order)
                            pair.Value.Value(pair.Key);
                live.Clear();
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3f
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public enum SoundStatus
    {
        Stopped = 0,
        Paused = 1,
        Playing = 2,
    }

    public class SoundBuffer
    {
        internal IntPtr CPointer;

        public SoundBuffer(string file)
        {
            CPointer = sfSoundBuffer_createFromFile(Lib.ToUtf8(file));
            // A load failure throws IOException here, whereas SFML.NET throws its own
            // LoadingFailedException.
            if (CPointer == IntPtr.Zero)
                throw new System.IO.IOException("Failed to load sound buffer from " + file);
            AudioLifetime.Add(CPointer, 1, sfSoundBuffer_destroy);
        }

        /// <summary>
        /// Only a finalizer frees the native object. These audio classes have no Dispose, unlike
        /// SFML.NET's, which derive from a disposable base.
        /// </summary>
        ~SoundBuffer()
        {
            AudioLifetime.Release(CPointer);
        }

        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfSoundBuffer_createFromFile(byte[] file);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSoundBuffer_destroy(IntPtr b);
    }

    public class Sound
    {
        IntPtr CPointer;
        SoundBuffer buffer; // keeps the buffer alive while the sound uses it

        public Sound()
        {
            CPointer = sfSound_create();
            AudioLifetime.Add(CPointer, 0, sfSound_destroy);
        }

        ~Sound()
        {
            AudioLifetime.Release(CPointer);
        }

        /// <summary>
        /// This property is set-only here, while SFML.NET's SoundBuffer property also has a getter.
        /// </summary>
        public SoundBuffer SoundBuffer
        {
            set
            {
                buffer = value;
                sfSound_setBuffer(CPointer, value?.CPointer ?? IntPtr.Zero);
            }
        }

        public void Play() => sfSound_play(CPointer);
        public void Pause() => sfSound_pause(CPointer);
        public void Stop() => sfSound_stop(CPointer);

        public SoundStatus Status => (SoundStatus)sfSound_getStatus(CPointer);

        public float Volume
        {
            get => sfSound_getVolume(CPointer);
            set => sfSound_setVolume(CPointer, value);
        }

        /// <summary>
        /// Pitch, Loop and the 3D settings below can only be written in this stub, whereas
        /// SFML.NET's Sound also lets them be read.
        /// </summary>
        public float Pitch { set => sfSound_setPitch(CPointer, value); }
        public bool Loop { set => sfSound_setLoop(CPointer, value ? 1 : 0); }
        public bool RelativeToListener { set => sfSound_setRelativeToListener(CPointer, value ? 1 : 0); }
        public float MinDistance { set => sfSound_setMinDistance(CPointer, value); }
        public float Attenuation { set => sfSound_setAttenuation(CPointer, value); }
        public Vector3f Position { set => sfSound_setPosition(CPointer, value); }

        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfSound_create();
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_destroy(IntPtr s);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setBuffer(IntPtr s, IntPtr buffer);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_play(IntPtr s);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_pause(IntPtr s);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_stop(IntPtr s);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfSound_getStatus(IntPtr s);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern float sfSound_getVolume(IntPtr s);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setVolume(IntPtr s, float volume);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setPitch(IntPtr s, float pitch);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setLoop(IntPtr s, int loop);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setRelativeToListener(IntPtr s, int relative);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setMinDistance(IntPtr s, float distance);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setAttenuation(IntPtr s, float attenuation);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSound_setPosition(IntPtr s, Vector3f position);
    }

    public class Music
    {
        IntPtr CPointer;

        public Music(string file)
        {
            CPointer = sfMusic_createFromFile(Lib.ToUtf8(file));
            if (CPointer == IntPtr.Zero)
                throw new System.IO.IOException("Failed to open music from " + file);
            AudioLifetime.Add(CPointer, 0, sfMusic_destroy);
        }

        ~Music()
        {
            AudioLifetime.Release(CPointer);
        }

        public bool Loop { set => sfMusic_setLoop(CPointer, value ? 1 : 0); }
        public float Volume { set => sfMusic_setVolume(CPointer, value); }
        public void Play() => sfMusic_play(CPointer);
        public void Stop() => sfMusic_stop(CPointer);
        public SoundStatus Status => (SoundStatus)sfMusic_getStatus(CPointer);

        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfMusic_createFromFile(byte[] file);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfMusic_destroy(IntPtr m);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfMusic_setLoop(IntPtr m, int loop);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfMusic_setVolume(IntPtr m, float volume);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfMusic_play(IntPtr m);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfMusic_stop(IntPtr m);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfMusic_getStatus(IntPtr m);
    }

    public static class Listener
    {
        public static float GlobalVolume { set => sfListener_setGlobalVolume(value); }
        public static Vector3f Position { set => sfListener_setPosition(value); }

        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfListener_setGlobalVolume(float volume);
        [DllImport(Lib.Audio, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfListener_setPosition(Vector3f position);
    }
}
