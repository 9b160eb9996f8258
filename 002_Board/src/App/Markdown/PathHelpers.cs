/*
 * Joins a name onto a directory only after checking that the name is a plain file name; otherwise
 * it returns null instead of a path.
 */
using System.IO;
using App.Resources;

namespace App.Markdown
{
    internal static class PathHelpers
    {
        public static bool IsValidFileName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name != StringTable.CachedString3()
                && name != StringTable.CachedString4()
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && !Path.IsPathRooted(name)
                && Path.GetFileName(name) == name;
        }

        public static string? CombinePath(string dir, string name)
        {
            if (!IsValidFileName(name))
            {
                // Callers must check for null, which marks a rejected name.
                return null;
            }

            return Path.Combine(dir, name);
        }
    }
}
