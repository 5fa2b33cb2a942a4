/*
 * Lists Steam library folders from the registry and libraryfolders.vdf, and finds the first one
 * that holds a game's folder.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalsaNo
{
    /// <summary>Steam's libraries and the games in them.</summary>
    static class Steam
    {
        public static IEnumerable<string> Libraries()
        {
            var root = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Valve\Steam", "SteamPath", null) as string;
            if (root == null) return new string[0];
            var vdf = Path.Combine(root, "steamapps", "libraryfolders.vdf");
            // A regex picks each "path" value and turns escaped double backslashes into single
            // ones. A missing file leaves only the root.
            var paths = File.Exists(vdf) ? Regex.Matches(File.ReadAllText(vdf), "\"path\"\\s+\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value.Replace(@"\\", @"\")) : new string[0];
            return paths.Prepend(root).Distinct();
        }

        /// <summary>
        /// Returns null when no library has the folder.
        /// </summary>
        public static string Find(GameDef game) => Libraries().Select(l => Path.Combine(l, "steamapps", "common", game.Dir)).FirstOrDefault(Directory.Exists);
    }
}
