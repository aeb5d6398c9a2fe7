/*
 * Path string helpers: Combine folds any number of segments through Path.Combine, and
 * ExtractFolder keeps everything up to the last '/'.
 */
using System.Text;
using System.IO;

public static class PathTools 
{
    public static string Combine(params string[] paths) 
    {
        // With no segments the result is empty, and a single segment is returned as given, without
        // any normalizing.
        if (paths == null || paths.Length == 0) return string.Empty;
        if (paths.Length == 1) return paths[0];
        if (paths.Length == 2) return Path.Combine(paths[0], paths[1]);

        string result = string.Empty;
        for (int i = 0; i < paths.Length; i++) 
        {
            // The first pass combines with an empty string, which yields the segment itself.
            // Path.Combine drops everything before a rooted segment, so ("a", "/b", "c") gives
            // "/b/c".
            result = Path.Combine(result, paths[i]);
        }
        return result;
    }

    /// <summary>
    /// Extract folder know path as string
    /// </summary>
    /// <returns>For 'aaa/bbb/ccc.txt' returns 'aaa/bbb/'.</returns>
    /// <param name="path">Path of file. Ex: 'aaa/bbb/ccc.txt'</param>
    public static string ExtractFolder(string path) 
    {
        // Only '/' separates segments, so a backslash path comes back as one segment. A null path
        // throws here.
        string[] segments = path.Split('/');
        // A path with no '/' is returned whole, so "ccc.txt" yields "ccc.txt" rather than an empty
        // folder.
        if (segments.Length < 2) return segments[0];

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < segments.Length - 1; i++) 
        {
            sb.Append(segments[i])
                .Append("/");
        }
        return sb.ToString();
    }
}
