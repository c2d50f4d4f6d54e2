// Part of the Revit stand-in, not of Revit: where the host program or a test sets what Revit would
// get from its machine and its user.
using System;
using System.Collections.Generic;
using System.IO;

namespace RevitStandIn
{
    /// <summary>
    /// Like Wine, maps the Windows drive C: onto the folder that the environment variable
    /// REVIT_DRIVE_C names; other paths are left as they are.
    /// </summary>
    public static class DriveC
    {
        public static string Map(string path)
        {
            string root = Environment.GetEnvironmentVariable("REVIT_DRIVE_C");
            if (string.IsNullOrEmpty(root) || !path.StartsWith(@"C:\", StringComparison.OrdinalIgnoreCase)) return path;
            return Path.Combine(root, path.Substring(3).Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    /// <summary>
    /// The user's answers, taken in turn: the paths chosen in file dialogs, and the element ids
    /// picked in each pick.
    /// </summary>
    public static class UserAnswers
    {
        public static readonly Queue<string> Files = new Queue<string>();
        public static readonly Queue<int[]> Picks = new Queue<int[]>();
    }
}
