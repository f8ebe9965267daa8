/*
 * Pixel-level drawing helpers for GDI+ bitmaps, plus two colour adjustments. StraightCopy and
 * Rectangle lock the whole bitmap and reach each target row through Scan0 and Stride with unsafe
 * pointers, then unlock it when done. Both treat every pixel as three bytes in blue, green, red
 * order, so they suit 24-bit RGB bitmaps. StraightCopy copies a source rectangle to a destination
 * position and skips magenta pixels; Rectangle alpha-blends a solid colour over a rectangle.
 * Darken and Inverted return new opaque colours.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Compositing
{
    public class Operations
    {
        [DllImport("ptsutils.dll", EntryPoint = "TestFunc")]
        public extern static unsafe int TestFunc(int index, void* ptr);

        [DllImport("ptsutils.dll", EntryPoint = "StraightCpy")]
        public extern static unsafe void StraightCpy(void* srcStart, void* destStart, int srcStride, int destStride, int srcWidth, int srcHeight, int srcLeft, int srcTop, int destTop, int destLeft);

        /// <summary>
        /// Copies srcRect from src to dest with its top-left corner at destRect's X and Y;
        /// destRect's width and height are not used. Both rectangles must lie inside their bitmaps,
        /// because addresses are computed directly from Scan0.
        /// </summary>
        public static unsafe void StraightCopy(Bitmap src, Rectangle srcRect, Bitmap dest, Rectangle destRect)
        {
            BitmapData destData = dest.LockBits(new Rectangle(new Point(0, 0), dest.Size), ImageLockMode.ReadWrite, dest.PixelFormat);
            // src and dest must be different bitmaps, because a bitmap that is already locked
            // cannot be locked again.
            BitmapData srcData = src.LockBits(new Rectangle(new Point(0, 0), src.Size), ImageLockMode.ReadWrite, src.PixelFormat);

            int destLine = destRect.Y;
            byte* srcRow, destRow;
            int isrc, idest;

            for (int j = srcRect.Y; j < srcRect.Height + srcRect.Top; j++)
            {
                srcRow = ((byte*)srcData.Scan0 + j * srcData.Stride);
                destRow = ((byte*)destData.Scan0 + destLine * destData.Stride);
                int destCol = destRect.X;
                idest = destCol * 3;
                isrc = srcRect.X * 3;

                for (int i = srcRect.X; i < srcRect.Width + srcRect.Left; i++)
                {
                    // magenta pixels are treated as transparent
                    if (srcRow[isrc] == 255 && srcRow[isrc + 2] == 255 && srcRow[isrc + 1] == 0)
                    {
                        // Magenta is 255, 0, 255 in red, green, blue order; skipping advances both
                        // offsets, so dest keeps its own pixel there.
                        isrc += 3;
                        idest += 3;
                    }
                    else
                    {
                        destRow[idest++] = srcRow[isrc++];
                        destRow[idest++] = srcRow[isrc++];
                        destRow[idest++] = srcRow[isrc++];
                    }
                }
                destLine++;
            }

            src.UnlockBits(srcData);
            dest.UnlockBits(destData);
        }

        public static unsafe void Rectangle(Bitmap dest, Rectangle destRect, uint argb)
        {
            BitmapData destData = dest.LockBits(new Rectangle(new Point(0, 0), dest.Size), ImageLockMode.ReadWrite, dest.PixelFormat);

            int Ds = 3;
            int destLine = destRect.Y;
            byte* p;
            int idest;

            byte alpha, red, green, blue;

            // For example, 0x80FF0000 gives alpha 128, red 255, green 0 and blue 0.
            alpha = (byte)(0xFF & (argb >> 24));
            red = (byte)(0xFF & (argb >> 16));
            green = (byte)(0xFF & (argb >> 8));
            blue = (byte)(0xFF & argb);

            double alphaNorm = alpha / 255.0;
            double compAlphaNorm = (1.0 - alphaNorm);

            for (int j = destRect.Y; j < destRect.Height + destRect.Top; j++)
            {
                p = ((byte*)destData.Scan0 + destLine * destData.Stride);
                int destCol = destRect.X;
                idest = destCol * Ds;

                for (int i = destRect.X; i < destRect.Width + destRect.Left; i++)
                {
                    // Each channel becomes colour*a + old*(1-a), truncated by the cast; with alpha
                    // 128, a blue of 255 over 0 gives 128.
                    p[idest] = (byte)(blue * alphaNorm + p[idest] * compAlphaNorm);
                    p[idest + 1] = (byte)(green * alphaNorm + p[idest + 1] * compAlphaNorm);
                    p[idest + 2] = (byte)(red * alphaNorm + p[idest + 2] * compAlphaNorm);
                    idest += Ds;
                }
                destLine++;
            }
            dest.UnlockBits(destData);
        }

        public static Color Darken(Color color, Double amount)
        {
            // amount is clamped to 0..1, so 0.5 turns red 200 into 100 and values above 1 never
            // brighten; the result's alpha is 255.
            amount = Math.Min(Math.Max(0.0, amount), 1.0);
            double P1=color.R,P2=color.G,P3=color.B;
            return Color.FromArgb((int)(P1 * amount), (int)(P2 * amount), (int)(P3 * amount));
        }

        public static Color Inverted(Color color)
        {
            return Color.FromArgb(255 - color.R, 255 - color.G, 255 - color.B);
        }
    }
}
