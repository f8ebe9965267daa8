using System.IO;

namespace Common.Helpers
{
	/// <summary>
	/// Copies a stream (e.g. a sound from resources) into a new temporary file; the caller deletes the file.
	/// </summary>
	public static class TempFile
	{
		public static string WriteFile(Stream stream)
		{
			string path = Path.GetTempFileName();
			using (FileStream file = File.Create(path))
			{
				stream.CopyTo(file);
			}
			return path;
		}
	}
}
