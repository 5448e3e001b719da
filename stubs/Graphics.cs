// Our own stand-in binding of the SFML members the game calls (namespace SFML.Graphics),
// handing the work on to Debian's CSFML 2.5 (libcsfml-graphics) through DllImport.
using System;
using System.Runtime.InteropServices;
using System.Text;
using SFML.Window;

namespace SFML.Graphics
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// SFML.NET also defines Color.Blue, which this stub does not have.
        /// </summary>
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Red = new Color(255, 0, 0);
        public static readonly Color Green = new Color(0, 255, 0);
        public static readonly Color Yellow = new Color(255, 255, 0);
        public static readonly Color Magenta = new Color(255, 0, 255);
        public static readonly Color Cyan = new Color(0, 255, 255);
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// This struct has only the four fields. SFML.NET's FloatRect also has constructors and
    /// Contains and Intersects methods, which are absent here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FloatRect
    {
        public float Left;
        public float Top;
        public float Width;
        public float Height;
    }

    /// <summary>
    /// This struct has only the four fields. SFML.NET's IntRect also has constructors and Contains
    /// and Intersects methods, which are absent here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vertex
    {
        public Vector2f Position;
        public Color Color;
        public Vector2f TexCoords;

        public Vertex(Vector2f position, Color color)
        {
            Position = position;
            Color = color;
            TexCoords = new Vector2f();
        }
    }

    /// <summary>A glyph; CSFML 2.5 keeps the bounds as floats, they are handed on as an IntRect.</summary>
    public struct Glyph
    {
        /// <summary>
        /// Unlike SFML.NET's Glyph, there is no Advance field, and Bounds holds whole numbers
        /// produced by rounding in Font.GetGlyph.
        /// </summary>
        public IntRect Bounds;
        public IntRect TextureRect;
    }

    public enum PrimitiveType
    {
        /// <summary>
        /// Only Lines is defined here. SFML.NET's enum also has Points and the strip, triangle and
        /// quad types.
        /// </summary>
        Lines = 1,
    }

    public class RenderWindow : global::SFML.Window.Window
    {
        public event EventHandler Closed;
        public event EventHandler LostFocus;
        public event EventHandler GainedFocus;
        public event EventHandler<TextEventArgs> TextEntered;
        public event EventHandler<MouseWheelEventArgs> MouseWheelMoved;
        public event EventHandler<JoystickMoveEventArgs> JoystickMoved;

        public RenderWindow(VideoMode mode, string title, Styles style)
        {
            // The world pass draws with a depth test, so ask for a depth buffer (sfContextSettings
            // {depthBits 24, stencilBits 8, antialiasing 0, version 1.1, flags 0, sRgb 0}).
            CPointer = sfRenderWindow_createUnicode(mode, Lib.ToUtf32(title), (uint)style, new uint[] { 24, 8, 0, 1, 1, 0, 0 });
            // SFML.NET's three-argument constructor uses default context settings, which include
            // no depth buffer, so window creation differs here.
            if (CPointer == IntPtr.Zero)
                throw new Exception("Failed to create the render window");
        }

        ~RenderWindow()
        {
            // The window has no Dispose as SFML.NET's does. The native window is freed only by
            // this finalizer, and never once process shutdown has begun.
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfRenderWindow_destroy(CPointer);
        }

        public bool IsOpen() => sfRenderWindow_isOpen(CPointer) != 0;
        public void Close() => sfRenderWindow_close(CPointer);
        public void Display() => sfRenderWindow_display(CPointer);
        public void Clear(Color color) => sfRenderWindow_clear(CPointer, color);

        /// <summary>Polls all pending events and raises the matching .NET events.</summary>
        public void DispatchEvents()
        {
            var e = new sfEvent();
            // Only the six event types named by the constants below are raised. Resizes, keys,
            // mouse buttons, mouse moves and all other events are polled and dropped, whereas
            // SFML.NET raises an event for each type.
            while (sfRenderWindow_pollEvent(CPointer, ref e) != 0)
            {
                switch (e.Type)
                {
                    case EvtClosed:
                        Closed?.Invoke(this, EventArgs.Empty);
                        break;
                    case EvtLostFocus:
                        LostFocus?.Invoke(this, EventArgs.Empty);
                        break;
                    case EvtGainedFocus:
                        GainedFocus?.Invoke(this, EventArgs.Empty);
                        break;
                    case EvtTextEntered:
                        if (TextEntered != null)
                        {
                            var sb = new StringBuilder();
                            Lib.AppendCodePoint(sb, e.Unicode);
                            TextEntered(this, new TextEventArgs { Unicode = sb.ToString() });
                        }
                        break;
                    case EvtMouseWheelMoved:
                        MouseWheelMoved?.Invoke(this, new MouseWheelEventArgs { Delta = e.Delta });
                        break;
                    case EvtJoystickMoved:
                        JoystickMoved?.Invoke(this, new JoystickMoveEventArgs
                        {
                            JoystickId = e.JoystickId,
                            Axis = (Joystick.Axis)e.Axis,
                            Position = e.Position,
                        });
                        break;
                }
            }
        }

        public void Draw(Text text) => sfRenderWindow_drawText(CPointer, text.CPointer, IntPtr.Zero);
        public void Draw(Sprite sprite) => sfRenderWindow_drawSprite(CPointer, sprite.CPointer, IntPtr.Zero);
        public void Draw(RectangleShape shape) => sfRenderWindow_drawRectangleShape(CPointer, shape.CPointer, IntPtr.Zero);
        public void Draw(CircleShape shape) => sfRenderWindow_drawCircleShape(CPointer, shape.CPointer, IntPtr.Zero);

        public void Draw(Vertex[] vertices, PrimitiveType type) =>
            sfRenderWindow_drawPrimitives(CPointer, vertices, (UIntPtr)(uint)vertices.Length, (int)type, IntPtr.Zero);

        public void PushGLStates() => sfRenderWindow_pushGLStates(CPointer);
        public void PopGLStates() => sfRenderWindow_popGLStates(CPointer);
        public void SetTitle(string title) => sfRenderWindow_setUnicodeTitle(CPointer, Lib.ToUtf32(title));
        public void SetIcon(uint width, uint height, byte[] pixels) => sfRenderWindow_setIcon(CPointer, width, height, pixels);
        public void SetMouseCursorVisible(bool show) => sfRenderWindow_setMouseCursorVisible(CPointer, show ? 1 : 0);
        public void SetVerticalSyncEnabled(bool enabled) => sfRenderWindow_setVerticalSyncEnabled(CPointer, enabled ? 1 : 0);
        public void SetFramerateLimit(uint limit) => sfRenderWindow_setFramerateLimit(CPointer, limit);

        public Vector2i Position
        {
            get => sfRenderWindow_getPosition(CPointer);
            set => sfRenderWindow_setPosition(CPointer, value);
        }

        public Vector2u Size => sfRenderWindow_getSize(CPointer);

        // sfEventType values of CSFML 2.5
        const int EvtClosed = 0, EvtLostFocus = 2, EvtGainedFocus = 3, EvtTextEntered = 4,
            EvtMouseWheelMoved = 7, EvtJoystickMoved = 16;

        /// <summary>The sfEvent union (24 bytes on x64), read at the offsets of the events used.</summary>
        [StructLayout(LayoutKind.Explicit, Size = 32)]
        struct sfEvent
        {
            [FieldOffset(0)] public int Type;
            [FieldOffset(4)] public uint Unicode;    // sfTextEvent.unicode
            [FieldOffset(4)] public int Delta;       // sfMouseWheelEvent.delta
            [FieldOffset(4)] public uint JoystickId; // sfJoystickMoveEvent.joystickId
            [FieldOffset(8)] public int Axis;        // sfJoystickMoveEvent.axis
            [FieldOffset(12)] public float Position; // sfJoystickMoveEvent.position
        }

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfRenderWindow_createUnicode(VideoMode mode, uint[] title, uint style, uint[] settings);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_destroy(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfRenderWindow_isOpen(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_close(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_display(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_clear(IntPtr w, Color color);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern int sfRenderWindow_pollEvent(IntPtr w, ref sfEvent e);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_drawText(IntPtr w, IntPtr obj, IntPtr states);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_drawSprite(IntPtr w, IntPtr obj, IntPtr states);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_drawRectangleShape(IntPtr w, IntPtr obj, IntPtr states);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_drawCircleShape(IntPtr w, IntPtr obj, IntPtr states);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_drawPrimitives(IntPtr w, Vertex[] vertices, UIntPtr count, int type, IntPtr states);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_pushGLStates(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_popGLStates(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_setUnicodeTitle(IntPtr w, uint[] title);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_setIcon(IntPtr w, uint width, uint height, byte[] pixels);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_setMouseCursorVisible(IntPtr w, int show);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_setVerticalSyncEnabled(IntPtr w, int enabled);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_setFramerateLimit(IntPtr w, uint limit);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2i sfRenderWindow_getPosition(IntPtr w);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRenderWindow_setPosition(IntPtr w, Vector2i position);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2u sfRenderWindow_getSize(IntPtr w);
    }

    public class Texture
    {
        internal IntPtr CPointer;
        readonly bool owned;
        readonly object owner; // keeps the Font alive for a borrowed font texture

        public Texture(string file)
        {
            CPointer = sfTexture_createFromFile(Lib.ToUtf8(file), IntPtr.Zero);
            if (CPointer == IntPtr.Zero)
                throw new System.IO.IOException("Failed to load texture from " + file);
            owned = true;
        }

        internal Texture(IntPtr borrowed, object owner)
        {
            CPointer = borrowed;
            this.owner = owner;
        }

        ~Texture()
        {
            if (owned && CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfTexture_destroy(CPointer);
        }

        public Vector2u Size => sfTexture_getSize(CPointer);

        public static void Bind(Texture texture) => sfTexture_bind(texture?.CPointer ?? IntPtr.Zero);

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfTexture_createFromFile(byte[] file, IntPtr area);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfTexture_destroy(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2u sfTexture_getSize(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfTexture_bind(IntPtr t);
    }

    public class Font
    {
        internal IntPtr CPointer;

        public Font(string file)
        {
            CPointer = sfFont_createFromFile(Lib.ToUtf8(file));
            if (CPointer == IntPtr.Zero)
                throw new System.IO.IOException("Failed to load font from " + file);
        }

        ~Font()
        {
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfFont_destroy(CPointer);
        }

        public Glyph GetGlyph(uint codePoint, uint characterSize, bool bold)
        {
            // The outline thickness is always passed as 0, and the glyph's advance is dropped.
            // Each float bound is rounded to the nearest integer with ties going to even, so a
            // Left of 2.5 becomes 2 and a Left of 3.5 becomes 4.
            var g = sfFont_getGlyph(CPointer, codePoint, characterSize, bold ? 1 : 0, 0f);
            return new Glyph
            {
                Bounds = new IntRect
                {
                    Left = (int)Math.Round(g.bounds.Left),
                    Top = (int)Math.Round(g.bounds.Top),
                    Width = (int)Math.Round(g.bounds.Width),
                    Height = (int)Math.Round(g.bounds.Height),
                },
                TextureRect = g.textureRect,
            };
        }

        /// <summary>The font's texture for a size; owned by the font, so never destroyed here.</summary>
        public Texture GetTexture(uint characterSize) => new Texture(sfFont_getTexture(CPointer, characterSize), this);

        [StructLayout(LayoutKind.Sequential)]
        struct sfGlyph
        {
            public float advance;
            public FloatRect bounds;
            public IntRect textureRect;
        }

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfFont_createFromFile(byte[] file);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfFont_destroy(IntPtr f);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern sfGlyph sfFont_getGlyph(IntPtr f, uint codePoint, uint characterSize, int bold, float outlineThickness);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfFont_getTexture(IntPtr f, uint characterSize);
    }

    public class Image
    {
        IntPtr CPointer;

        public Image(string file)
        {
            CPointer = sfImage_createFromFile(Lib.ToUtf8(file));
            if (CPointer == IntPtr.Zero)
                throw new System.IO.IOException("Failed to load image from " + file);
        }

        ~Image()
        {
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfImage_destroy(CPointer);
        }

        /// <summary>A copy of the RGBA pixels.</summary>
        public byte[] Pixels
        {
            get
            {
                var size = sfImage_getSize(CPointer);
                var pixels = new byte[size.X * size.Y * 4];
                if (pixels.Length > 0)
                    Marshal.Copy(sfImage_getPixelsPtr(CPointer), pixels, 0, pixels.Length);
                return pixels;
            }
        }

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfImage_createFromFile(byte[] file);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfImage_destroy(IntPtr i);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2u sfImage_getSize(IntPtr i);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfImage_getPixelsPtr(IntPtr i);
    }

    public class Sprite
    {
        internal IntPtr CPointer;
        readonly Texture texture; // keeps the texture alive while the sprite uses it

        public Sprite(Texture texture)
        {
            CPointer = sfSprite_create();
            this.texture = texture;
            if (texture != null)
                sfSprite_setTexture(CPointer, texture.CPointer, 1);
        }

        ~Sprite()
        {
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfSprite_destroy(CPointer);
        }

        /// <summary>
        /// Color, Origin, Rotation, Scale and TextureRect can only be written in this stub, whereas
        /// SFML.NET's Sprite also lets them be read.
        /// </summary>
        public Color Color { set => sfSprite_setColor(CPointer, value); }

        public Vector2f Position
        {
            get => sfSprite_getPosition(CPointer);
            set => sfSprite_setPosition(CPointer, value);
        }

        public Vector2f Origin { set => sfSprite_setOrigin(CPointer, value); }
        public float Rotation { set => sfSprite_setRotation(CPointer, value); }
        public Vector2f Scale { set => sfSprite_setScale(CPointer, value); }
        public IntRect TextureRect { set => sfSprite_setTextureRect(CPointer, value); } // DrawManager.MakeSprite

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfSprite_create();
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_destroy(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setTexture(IntPtr s, IntPtr t, int resetRect);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setColor(IntPtr s, Color c);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfSprite_getPosition(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setPosition(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setOrigin(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setRotation(IntPtr s, float angle);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setScale(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfSprite_setTextureRect(IntPtr s, IntRect rect);
    }

    public class Text
    {
        [Flags]
        public enum Styles : uint
        {
            /// <summary>
            /// Only Italic is defined. SFML.NET's Text.Styles also has Regular, Bold, Underlined
            /// and StrikeThrough.
            /// </summary>
            Italic = 2,
        }

        internal IntPtr CPointer;
        Font font; // keeps the font alive while the text uses it

        public Text(string str, Font font, uint characterSize)
        {
            CPointer = sfText_create();
            sfText_setUnicodeString(CPointer, Lib.ToUtf32(str));
            Font = font;
            sfText_setCharacterSize(CPointer, characterSize);
        }

        ~Text()
        {
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfText_destroy(CPointer);
        }

        public string DisplayedString
        {
            get => Lib.FromUtf32(sfText_getUnicodeString(CPointer));
            set => sfText_setUnicodeString(CPointer, Lib.ToUtf32(value));
        }

        public uint CharacterSize
        {
            get => sfText_getCharacterSize(CPointer);
            set => sfText_setCharacterSize(CPointer, value);
        }

        /// <summary>A null font is skipped (CSFML cannot take one).</summary>
        public Font Font
        {
            set
            {
                if (value == null)
                    return;
                font = value;
                sfText_setFont(CPointer, value.CPointer);
            }
        }

        public Color Color { set => sfText_setFillColor(CPointer, value); }
        public Styles Style { set => sfText_setStyle(CPointer, (uint)value); }

        public Vector2f Position
        {
            get => sfText_getPosition(CPointer);
            set => sfText_setPosition(CPointer, value);
        }

        public Vector2f Origin { set => sfText_setOrigin(CPointer, value); }
        public float Rotation { set => sfText_setRotation(CPointer, value); }

        public FloatRect GetLocalBounds() => sfText_getLocalBounds(CPointer);
        public FloatRect GetGlobalBounds() => sfText_getGlobalBounds(CPointer);

        /// <summary>The position of a character relative to the text: CSFML's transformed
        /// position taken back through the text's inverse transform.</summary>
        public Vector2f FindCharacterPos(uint index)
        {
            // SFML.NET returns CSFML's global point unchanged, but this method maps it back into
            // the text's own space. Take a text at Position (100, 50) with no rotation, scale 1
            // and origin (0, 0): a character that CSFML places at (110, 50) comes back as (10, 0).
            var global = sfText_findCharacterPos(CPointer, (UIntPtr)index);
            var inverse = sfText_getInverseTransform(CPointer);
            return sfTransform_transformPoint(ref inverse, global);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct sfTransform
        {
            public float m0, m1, m2, m3, m4, m5, m6, m7, m8;
        }

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfText_create();
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_destroy(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setUnicodeString(IntPtr t, uint[] str);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfText_getUnicodeString(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setFont(IntPtr t, IntPtr font);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setCharacterSize(IntPtr t, uint size);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern uint sfText_getCharacterSize(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setFillColor(IntPtr t, Color c);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setStyle(IntPtr t, uint style);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfText_getPosition(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setPosition(IntPtr t, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setOrigin(IntPtr t, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfText_setRotation(IntPtr t, float angle);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern FloatRect sfText_getLocalBounds(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern FloatRect sfText_getGlobalBounds(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfText_findCharacterPos(IntPtr t, UIntPtr index);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern sfTransform sfText_getInverseTransform(IntPtr t);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfTransform_transformPoint(ref sfTransform transform, Vector2f point);
    }

    public class RectangleShape
    {
        internal IntPtr CPointer;
        Texture texture; // keeps the texture alive while the shape uses it

        public RectangleShape()
        {
            CPointer = sfRectangleShape_create();
        }

        public RectangleShape(Vector2f size) : this()
        {
            Size = size;
        }

        ~RectangleShape()
        {
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfRectangleShape_destroy(CPointer);
        }

        public Vector2f Size
        {
            get => sfRectangleShape_getSize(CPointer);
            set => sfRectangleShape_setSize(CPointer, value);
        }

        public Vector2f Position
        {
            get => sfRectangleShape_getPosition(CPointer);
            set => sfRectangleShape_setPosition(CPointer, value);
        }

        public Vector2f Origin
        {
            get => sfRectangleShape_getOrigin(CPointer);
            set => sfRectangleShape_setOrigin(CPointer, value);
        }

        public float Rotation { set => sfRectangleShape_setRotation(CPointer, value); }
        public Vector2f Scale { set => sfRectangleShape_setScale(CPointer, value); }
        public Color FillColor { set => sfRectangleShape_setFillColor(CPointer, value); }
        public Color OutlineColor { set => sfRectangleShape_setOutlineColor(CPointer, value); }
        public float OutlineThickness { set => sfRectangleShape_setOutlineThickness(CPointer, value); }

        public Texture Texture
        {
            set
            {
                texture = value;
                sfRectangleShape_setTexture(CPointer, value?.CPointer ?? IntPtr.Zero, 0);
            }
        }

        public IntRect TextureRect { set => sfRectangleShape_setTextureRect(CPointer, value); }

        public FloatRect GetLocalBounds() => sfRectangleShape_getLocalBounds(CPointer);

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfRectangleShape_create();
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_destroy(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfRectangleShape_getSize(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setSize(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfRectangleShape_getPosition(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setPosition(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfRectangleShape_getOrigin(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setOrigin(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setRotation(IntPtr s, float angle);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setScale(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setFillColor(IntPtr s, Color c);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setOutlineColor(IntPtr s, Color c);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setOutlineThickness(IntPtr s, float thickness);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setTexture(IntPtr s, IntPtr t, int resetRect);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfRectangleShape_setTextureRect(IntPtr s, IntRect rect);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern FloatRect sfRectangleShape_getLocalBounds(IntPtr s);
    }

    public class CircleShape
    {
        internal IntPtr CPointer;

        public CircleShape()
        {
            CPointer = sfCircleShape_create();
        }

        ~CircleShape()
        {
            if (CPointer != IntPtr.Zero && !Environment.HasShutdownStarted)
                sfCircleShape_destroy(CPointer);
        }

        /// <summary>
        /// Radius, outline, position, fill and origin are set-only here, whereas SFML.NET's
        /// CircleShape also lets them be read.
        /// </summary>
        public float Radius { set => sfCircleShape_setRadius(CPointer, value); }
        public void SetPointCount(uint count) => sfCircleShape_setPointCount(CPointer, (UIntPtr)count);
        public Color OutlineColor { set => sfCircleShape_setOutlineColor(CPointer, value); }
        public float OutlineThickness { set => sfCircleShape_setOutlineThickness(CPointer, value); }
        public Vector2f Position { set => sfCircleShape_setPosition(CPointer, value); }
        public Color FillColor { set => sfCircleShape_setFillColor(CPointer, value); }
        public Vector2f Origin { set => sfCircleShape_setOrigin(CPointer, value); }

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr sfCircleShape_create();
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_destroy(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setRadius(IntPtr s, float radius);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setPointCount(IntPtr s, UIntPtr count);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setOutlineColor(IntPtr s, Color c);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setOutlineThickness(IntPtr s, float thickness);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setPosition(IntPtr s, Vector2f v);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setFillColor(IntPtr s, Color c);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern void sfCircleShape_setOrigin(IntPtr s, Vector2f v);
    }

    /// <summary>Only a parameter type in the game (Helpers.GetPolygonArea/GetPointInPolygon); never constructed.</summary>
    public class ConvexShape
    {
#pragma warning disable CS0649 // never constructed, so never assigned
        internal IntPtr CPointer;
#pragma warning restore CS0649

        /// <summary>
        /// SFML.NET's ConvexShape has public constructors, but the only one here is private, so no
        /// instance can be made outside this class.
        /// </summary>
        ConvexShape() { }

        public uint GetPointCount() => (uint)sfConvexShape_getPointCount(CPointer);
        public Vector2f GetPoint(uint index) => sfConvexShape_getPoint(CPointer, (UIntPtr)index);

        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern UIntPtr sfConvexShape_getPointCount(IntPtr s);
        [DllImport(Lib.Graphics, CallingConvention = CallingConvention.Cdecl)]
        static extern Vector2f sfConvexShape_getPoint(IntPtr s, UIntPtr index);
    }
}
