/*
 * Turns an image path into a GL texture handle and its pixel size, and memoises the result so each
 * path is decoded and uploaded only once. On a cache miss it decodes the bitmap, creates and binds
 * a texture, and copies the pixels as 32-bit BGRA. It then sets nearest filtering with repeat
 * wrapping and stores a Texture2D. The GL calls need a current context.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using OpenTK.Graphics.OpenGL;

namespace solleRen
{
    /// <summary>
    /// Loads each image under Content/ into a GL texture once, keyed by its path.
    /// </summary>
    class TextureHandler
    {
        /// <summary>
        /// Keys are the path strings exactly as passed, so two spellings of the same file each get
        /// their own texture.
        /// </summary>
        static Dictionary<string, Texture2D> loadedTextures = new Dictionary<string, Texture2D>();

        public static Texture2D GetTexture(string path)
        {
            if (!loadedTextures.ContainsKey(path))
            {
                // The bitmap is decoded before GenTexture, so a missing or unreadable file throws
                // without creating a texture or a cache entry.
                using (Bitmap bitmap = new Bitmap("Content/" + path))
                {
                    int id = GL.GenTexture();
                    // Binding makes the upload and the parameters below apply to this texture, and
                    // the texture is still bound when the method returns.
                    GL.BindTexture(TextureTarget.Texture2D, id);

                    // Format32bppArgb makes every row four bytes per pixel, stored as B, G, R, A
                    // in memory, which is why the upload declares Bgra.
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                        ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, data.Width, data.Height, 0,
                        OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
                    // TexImage2D has already copied the pixels, so the lock can be released before
                    // the bitmap is disposed.
                    bitmap.UnlockBits(data);

                    // Nearest keeps sprites sharp; Repeat lets the floor, ceiling and walls tile.
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);

                    // The size is taken from the bitmap and is stored with the handle for callers.
                    loadedTextures.Add(path, new Texture2D(id, bitmap.Width, bitmap.Height));
                }
            }
            return loadedTextures[path];
        }
    }
}
