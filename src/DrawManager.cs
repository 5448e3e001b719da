using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;

namespace bounty1
{
    /// <summary>
    /// Holds the loaded images and named sprites, sets up the GL state of the world pass, owns the
    /// world batches and draws SFML objects on the window.
    /// </summary>
    public static class DrawManager
    {
        /// <summary>
        /// The list in each content folder. An image line is "name file" with the file under
        /// textures/; a sprite line is "name image x y width height" in pixels of that image.
        /// </summary>
        private const string FILENAME = "textures.txt";
        private const string FOLDERNAME = "textures";

        private const double FIELDOFVIEW = 45;
        private const double NEARPLANE = 1;
        private const double FARPLANE = 65536;

        public static BatchManagerQuads batchManagerQuads;
        public static BatchManagerText batchManagerText;
        public static BatchManagerLines batchManagerLines;
        public static BatchManagerLinesStipple batchManagerLinesStipple;
        public static BatchManagerPoints batchManagerPoints;

        private static Dictionary<string, int> imageDictionary;
        private static Texture[] imageArray;

        private static Dictionary<string, int> spriteDictionary;
        private static SpriteData[] spriteArray;
        private static string[] spriteNames;

        /// <summary>
        /// Six planes (right, left, top, bottom, far, near), each as a, b, c, d.
        /// </summary>
        private static float[,] frustum = new float[6, 4];

        private static RectangleShape fillRectangle;

        /// <summary>
        /// Runs on the first use, which is the first frame's Start3D, so the window's GL context
        /// already exists for the batches.
        /// </summary>
        static DrawManager()
        {
            batchManagerQuads = new BatchManagerQuads();
            batchManagerText = new BatchManagerText();
            batchManagerLines = new BatchManagerLines();
            batchManagerLinesStipple = new BatchManagerLinesStipple();
            batchManagerPoints = new BatchManagerPoints();

            fillRectangle = new RectangleShape();
        }

        #region Loading

        /// <summary>
        /// Folders are read in order and a name repeated in a later folder replaces the earlier
        /// image or sprite. Sprites are resolved after every image is loaded, so a sprite may name
        /// an image from any folder.
        /// </summary>
        public static void LoadAssets(string[] contentFolders)
        {
            imageDictionary = new Dictionary<string, int>();
            var images = new List<Texture>();
            var spriteKeys = new List<string>();
            var spriteValues = new List<string[]>();

            for (var f = 0; f < contentFolders.Length; f++)
            {
                var fileData = Helpers.GetFileContents(Helpers.ContentPath(new[] { contentFolders[f] }, FILENAME));
                string[] items, keys;
                if (!Helpers.GetKeyValues(fileData, out keys, out items)) continue;
                for (int i = 0, len = keys.Length; i < len; i++)
                {
                    var parts = items[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 1)
                    {
                        Texture newAsset;

                        var assetPath = Helpers.GetAssetFolders(items[i], new[] { contentFolders[f], FOLDERNAME });
                        try
                        {
                            newAsset = new Texture(assetPath);
                        }
                        catch
                        {
                            Helpers.WriteLog(string.Format("*** DrawManager: failed to load texture: {0}  Key: {1} Value: {2}", assetPath, keys[i], items[i]));
                            continue;
                        }

                        var dictIndex = Helpers.GetDictionaryIndex(keys[i], imageDictionary);
                        if (dictIndex >= 0)
                        {
                            images[dictIndex] = newAsset;
                        }
                        else
                        {
                            imageDictionary.Add(keys[i], images.Count);
                            images.Add(newAsset);
                        }
                        Helpers.WriteLog(string.Format("DrawManager: loaded texture {0} {1}", keys[i], assetPath));
                    }
                    else if (parts.Length == 5)
                    {
                        var spriteIndex = spriteKeys.IndexOf(keys[i]);
                        if (spriteIndex >= 0)
                        {
                            spriteValues[spriteIndex] = parts;
                        }
                        else
                        {
                            spriteKeys.Add(keys[i]);
                            spriteValues.Add(parts);
                        }
                    }
                    else
                    {
                        Helpers.WriteLog(string.Format("*** DrawManager: bad line in {0}/{1}: {2} {3}", contentFolders[f], FILENAME, keys[i], items[i]));
                    }
                }
            }

            imageArray = images.ToArray();

            spriteDictionary = new Dictionary<string, int>();
            var sprites = new List<SpriteData>();
            var names = new List<string>();
            for (var i = 0; i < spriteKeys.Count; i++)
            {
                var parts = spriteValues[i];
                var imageIndex = Helpers.GetDictionaryIndex(parts[0], imageDictionary);
                int x, y, width, height;
                if (imageIndex < 0 || !int.TryParse(parts[1], out x) || !int.TryParse(parts[2], out y)
                    || !int.TryParse(parts[3], out width) || !int.TryParse(parts[4], out height))
                {
                    Helpers.WriteLog(string.Format("*** DrawManager: failed to load sprite: {0} {1}", spriteKeys[i], string.Join(" ", parts)));
                    continue;
                }

                // Pixel edges divided by the image size give the 0..1 coordinates; for example x 64
                // on a 512-wide image becomes 0.125.
                float imageWidth = imageArray[imageIndex].Size.X;
                float imageHeight = imageArray[imageIndex].Size.Y;
                var sprite = new SpriteData
                {
                    ImageIndex = imageIndex,
                    StartX = x,
                    StartY = y,
                    Width = width,
                    Height = height,
                    oglX1 = x / imageWidth,
                    oglY1 = y / imageHeight,
                    oglX2 = (x + width) / imageWidth,
                    oglY2 = (y + height) / imageHeight
                };

                spriteDictionary.Add(spriteKeys[i], sprites.Count);
                sprites.Add(sprite);
                names.Add(spriteKeys[i]);
            }

            spriteArray = sprites.ToArray();
            spriteNames = names.ToArray();
            Helpers.WriteLog(string.Format("DrawManager: loaded {0} textures and {1} sprites", imageArray.Length, spriteArray.Length));
        }

        #endregion
        #region Images and sprites

        /// <summary>
        /// Every sprite name, in load order.
        /// </summary>
        public static string[] getImagenames
        {
            get { return spriteNames; }
        }

        /// <summary>
        /// Null for a name that was not loaded.
        /// </summary>
        public static SpriteData GetSpriteData(string spriteName)
        {
            var index = Helpers.GetDictionaryIndex(spriteName, spriteDictionary);
            if (index < 0)
                return null;
            return spriteArray[index];
        }

        /// <summary>
        /// Null for a name that was not loaded.
        /// </summary>
        public static Texture GetImage(string imageName)
        {
            var index = Helpers.GetDictionaryIndex(imageName, imageDictionary);
            if (index < 0)
                return null;
            return imageArray[index];
        }

        /// <summary>
        /// The sprite's rectangle in pixels of its image; an empty rectangle for an unknown name.
        /// </summary>
        public static IntRect GetSpriteTextureRect(string spriteName)
        {
            var sprite = GetSpriteData(spriteName);
            if (sprite == null)
                return new IntRect();
            return new IntRect { Left = sprite.StartX, Top = sprite.StartY, Width = sprite.Width, Height = sprite.Height };
        }

        /// <summary>
        /// A new SFML sprite showing only the named rectangle of its image; null for an unknown
        /// name.
        /// </summary>
        public static Sprite MakeSprite(string spriteName)
        {
            var sprite = GetSpriteData(spriteName);
            if (sprite == null)
                return null;
            return new Sprite(imageArray[sprite.ImageIndex]) { TextureRect = GetSpriteTextureRect(spriteName) };
        }

        /// <summary>
        /// Binds the image with this index for the raw GL batches. Any index without an image,
        /// such as the text batch's -1 (it binds its font texture itself), leaves the binding as
        /// it is.
        /// </summary>
        public static void BindTexture(int imageIndex)
        {
            if (imageArray == null || imageIndex < 0 || imageIndex >= imageArray.Length)
                return;
            Texture.Bind(imageArray[imageIndex]);
        }

        #endregion
        #region 3D

        /// <summary>
        /// GL state of the world pass. A new window has a new GL context, so this runs after the
        /// window is created or recreated.
        /// </summary>
        public static void Initialize3D()
        {
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // The batches switch GL_BLEND on and off around their own draws.
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            // Fully transparent texels, such as the space around glyphs, write no depth.
            Gl.glEnable(Gl.GL_ALPHA_TEST);
            Gl.glAlphaFunc(Gl.GL_GREATER, 0f);

            SetPerspective();
        }

        /// <summary>
        /// Runs every frame before the screens' Draw3D. PopGLStates gives back last frame's
        /// camera matrix, so the modelview is reset here.
        /// </summary>
        public static void Start3D()
        {
            SetPerspective();
            Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
        }

        private static void SetPerspective()
        {
            var size = Globals.screenManager.App.Size;
            Gl.glViewport(0, 0, (int)size.X, (int)size.Y);

            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Glu.gluPerspective(FIELDOFVIEW, (double)size.X / size.Y, NEARPLANE, FARPLANE);

            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
        }

        /// <summary>
        /// Reads the six clipping planes from the current projection and modelview, so it must run
        /// after the camera transform.
        /// </summary>
        public static void ExtractFrustum()
        {
            var proj = new float[16];
            var modl = new float[16];
            var clip = new float[16];

            Gl.glGetFloatv(Gl.GL_PROJECTION_MATRIX, proj);
            Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, modl);

            // clip = projection * modelview, both stored column by column.
            for (var column = 0; column < 4; column++)
            {
                for (var row = 0; row < 4; row++)
                {
                    clip[column * 4 + row] = modl[column * 4 + 0] * proj[0 + row]
                                           + modl[column * 4 + 1] * proj[4 + row]
                                           + modl[column * 4 + 2] * proj[8 + row]
                                           + modl[column * 4 + 3] * proj[12 + row];
                }
            }

            // Each plane is the fourth row plus or minus one of the first three rows.
            for (var plane = 0; plane < 6; plane++)
            {
                var row = plane / 2;
                float sign = (plane % 2 == 0) ? -1 : 1;
                for (var k = 0; k < 4; k++)
                {
                    frustum[plane, k] = clip[k * 4 + 3] + sign * clip[k * 4 + row];
                }

                var length = (float)Math.Sqrt(frustum[plane, 0] * frustum[plane, 0]
                                            + frustum[plane, 1] * frustum[plane, 1]
                                            + frustum[plane, 2] * frustum[plane, 2]);
                for (var k = 0; k < 4; k++)
                {
                    frustum[plane, k] /= length;
                }
            }
        }

        /// <summary>
        /// True when the point is inside all six planes of the last ExtractFrustum.
        /// </summary>
        public static bool PointInFrustum(float x, float y, float z)
        {
            for (var plane = 0; plane < 6; plane++)
            {
                if (frustum[plane, 0] * x + frustum[plane, 1] * y + frustum[plane, 2] * z + frustum[plane, 3] <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The world position under the mouse: the depth buffer at the mouse is unprojected with
        /// the current matrices, so it hits whatever was drawn there (x, y, z).
        /// </summary>
        public static int[] GetOGLPos(int mouseX, int mouseY)
        {
            var mvmatrix = new double[16];
            var projmatrix = new double[16];
            var viewport = new int[4];
            var winZ = new float[1];
            double posX, posY, posZ;

            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, mvmatrix);
            Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projmatrix);
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);

            // GL counts rows from the bottom, the mouse from the top.
            var winY = viewport[3] - mouseY;
            Gl.glReadPixels(mouseX, winY, 1, 1, Gl.GL_DEPTH_COMPONENT, Gl.GL_FLOAT, winZ);

            Glu.gluUnProject(mouseX, winY, winZ[0], mvmatrix, projmatrix, viewport, out posX, out posY, out posZ);

            return new[] { (int)posX, (int)posY, (int)posZ };
        }

        /// <summary>
        /// Circle outline on the plane at z through the line batch; stepDegrees is the step in
        /// degrees between the corners, so 10 gives 36 segments.
        /// </summary>
        public static void DrawCircleBatch(float x, float y, int z, int radius, int stepDegrees, Color color)
        {
            DrawCircle(batchManagerLines, x, y, z, radius, stepDegrees, color);
        }

        /// <summary>
        /// Same as DrawCircleBatch, through the stippled line batch.
        /// </summary>
        public static void DrawCircleStippleBatch(float x, float y, int z, int radius, int stepDegrees, Color color)
        {
            DrawCircle(batchManagerLinesStipple, x, y, z, radius, stepDegrees, color);
        }

        private static void DrawCircle(BatchManagerLines batch, float x, float y, int z, int radius, int stepDegrees, Color color)
        {
            for (var angle = 0; angle < 360; angle += stepDegrees)
            {
                var start = Helpers.DegreeToRadian(angle);
                var end = Helpers.DegreeToRadian(angle + stepDegrees);
                batch.AddLine(x + (float)Math.Cos(start) * radius, y + (float)Math.Sin(start) * radius, z,
                    x + (float)Math.Cos(end) * radius, y + (float)Math.Sin(end) * radius, z, color, color);
            }
        }

        #endregion
        #region 2D

        public static void Draw(Text text)
        {
            Globals.screenManager.App.Draw(text);
        }

        public static void Draw(Sprite sprite)
        {
            Globals.screenManager.App.Draw(sprite);
        }

        public static void Draw(RectangleShape rectangle)
        {
            Globals.screenManager.App.Draw(rectangle);
        }

        public static void Draw(CircleShape circle)
        {
            Globals.screenManager.App.Draw(circle);
        }

        /// <summary>
        /// Fills the whole window with the colour.
        /// </summary>
        public static void DrawFill(Color color)
        {
            DrawFill(color, 1f);
        }

        /// <summary>
        /// Fills the whole window with the colour, its alpha scaled by opacity (0..1).
        /// </summary>
        public static void DrawFill(Color color, float opacity)
        {
            var size = Globals.screenManager.App.Size;
            fillRectangle.Size = new Vector2f(size.X, size.Y);
            fillRectangle.FillColor = new Color(color.R, color.G, color.B, (byte)(color.A * opacity));
            Globals.screenManager.App.Draw(fillRectangle);
        }

        #endregion
    }
}
