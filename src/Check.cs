/*
 * Compares a mod's files in a game folder with the manifest, first by whether they exist and then
 * by MD5, and turns the result into status text.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace TalsaNo
{
    /// <summary>A mod's files in a game's folder against the manifest.</summary>
    static class Check
    {
        public static string RmlCore => Path.Combine(App.DataDir, "RMLCore.dll");

        public static ModStatus Mod(string dir, ModDef mod)
        {
            // A null folder counts as no files found. Example: three listed files with two present
            // gives Partial, and none present gives NotInstalled.
            int found = dir == null ? 0 : mod.Files.Keys.Count(p => File.Exists(Path.Combine(dir, p)));
            if (found < mod.Files.Count) return found == 0 ? ModStatus.NotInstalled : ModStatus.Partial;
            // Hashes are computed only when every file exists. An empty file list reaches this
            // line and ends as UpToDate.
            return mod.Files.All(f => BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(dir, f.Key)))).Replace("-", "") == f.Value.ToUpperInvariant())
                ? ModStatus.UpToDate : ModStatus.Different;
        }

        public static (bool Ok, string Text) Loader(string dir, LoaderDef loader)
        {
            if (dir == null) return (false, "game not found");
            if (loader == null) return (true, "no loader needed");
            var status = Mod(dir, loader);
            return (status == ModStatus.UpToDate, loader.Name + " " + loader.Version + ": " + StatusText(status));
        }

        /// <summary>
        /// Indexed by the status's integer value, so these strings must stay in the enum's order.
        /// </summary>
        public static string StatusText(ModStatus status) => new[] { "not installed", "up to date", "other version", "partly installed" }[(int)status];
    }
}
