// Stand-in for the Unity engine (not Unity's code): Texture2D with real RGBA pixels and ImageConversion (PNG/JPEG decoding with StbImageSharp, PNG encoding with StbImageWriteSharp), written from Unity's documented behaviour.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        // RGBA, 4 bytes a pixel, rows bottom-up as Unity's (row 0 is the bottom of the image).
        internal byte[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }

        // Out-of-range coordinates repeat, as with Unity's default wrap mode (Repeat).

        // Uploads to the GPU in Unity; the stand-in's pixels are already where they are read.
        public void Apply() { }

        int Index(int x, int y)
        {
            x = ((x % width) + width) % width;
            y = ((y % height) + height) % height;
            return (y * width + x) * 4;
        }

        // Converts between the image files' top-down rows and the texture's bottom-up rows.
        internal static byte[] FlipRows(byte[] data, int width, int height)
        {
            var flipped = new byte[data.Length];
            int row = width * 4;
            for (int y = 0; y < height; y++) Buffer.BlockCopy(data, y * row, flipped, (height - 1 - y) * row, row);
            return flipped;
        }
    }

    public static class ImageConversion
    {
        // Replaces the texture's size and pixels with the PNG or JPEG image in data; false if data is no such image.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            tex.width = image.Width;
            tex.height = image.Height;
            tex.pixels = Texture2D.FlipRows(image.Data, image.Width, image.Height);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(Texture2D.FlipRows(tex.pixels, tex.width, tex.height), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }
}
