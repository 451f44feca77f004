using System.IO;

namespace ActTests
{
    internal static class Repo
    {
        /// <summary>The checkout's root: the folder that holds the solution.</summary>
        public static readonly string Root = Find(Directory.GetCurrentDirectory());

        private static string Find(string folder)
        {
            while (!File.Exists(Path.Combine(folder, "ActOutlook.slnx")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }
    }
}
