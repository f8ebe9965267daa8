using System;
using System.IO;

namespace Common.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// The path of 'path' relative to the directory 'basePath' (e.g. "Saves\\Mine" for C:\App\Saves\Mine
        /// from C:\App; "." for C:\App itself). Throws ArgumentException when either path is not absolute or they lie on different roots.
        /// </summary>
        public static string RelativePath(string path, string basePath)
        {
            if (!Path.IsPathRooted(path) || !Path.IsPathRooted(basePath))
            {
                throw new ArgumentException("Both paths must be absolute.");
            }
            string baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar);
            string pathFull = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            if (pathFull == baseFull)
            {
                return ".";
            }
            Uri from = new Uri(baseFull + Path.DirectorySeparatorChar);
            Uri to = new Uri(pathFull);
            if (from.Scheme != to.Scheme || !string.Equals(Path.GetPathRoot(path), Path.GetPathRoot(basePath), StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The paths have different roots.");
            }
            string relative = Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString());
            return relative.Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
