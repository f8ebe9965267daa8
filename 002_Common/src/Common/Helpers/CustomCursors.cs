using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Common.Helpers
{
	/// <summary>
	/// Makes a cursor from a bitmap (alpha kept) with the given hot spot, by building a 32-bit .cur image in memory.
	/// </summary>
	public static class CustomCursors
	{
		public static Cursor CreateCursor(Bitmap bmp, int xHotSpot, int yHotSpot)
		{
			int w = bmp.Width, h = bmp.Height;
			int maskStride = ((w + 31) / 32) * 4;
			int imageSize = 40 + w * h * 4 + maskStride * h;
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			// header: reserved, type 2 (cursor), one image
			bw.Write((short)0); bw.Write((short)2); bw.Write((short)1);
			bw.Write((byte)(w >= 256 ? 0 : w)); bw.Write((byte)(h >= 256 ? 0 : h)); bw.Write((byte)0); bw.Write((byte)0);
			bw.Write((short)xHotSpot); bw.Write((short)yHotSpot);
			bw.Write(imageSize); bw.Write(6 + 16);
			// BITMAPINFOHEADER: the height counts the colour rows and the mask rows
			bw.Write(40); bw.Write(w); bw.Write(h * 2); bw.Write((short)1); bw.Write((short)32);
			bw.Write(0); bw.Write(w * h * 4 + maskStride * h); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
			byte[] mask = new byte[maskStride * h];
			for (int y = h - 1; y >= 0; y--)
			{
				for (int x = 0; x < w; x++)
				{
					Color c = bmp.GetPixel(x, y);
					bw.Write(c.B); bw.Write(c.G); bw.Write(c.R); bw.Write(c.A);
					if (c.A == 0)
						mask[(h - 1 - y) * maskStride + x / 8] |= (byte)(0x80 >> (x % 8));
				}
			}
			bw.Write(mask);
			bw.Flush();
			ms.Position = 0;
			return new Cursor(ms);
		}
	}
}
