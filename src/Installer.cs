/*
 * Downloads the manifest from the site, then copies each listed mod file from the site into a game
 * folder. The game's loader goes ahead of the mods when it isn't current. LoadManifest must run
 * before Install, and the caller must set Log and Ask.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace TalsaNo
{
    /// <summary>Installs mods, the game's loader first, and removes them.</summary>
    class Installer
    {
        readonly string site;
        public Manifest Manifest; public Action<string> Log; public Func<string, bool> Ask;

        public Installer(string site) { this.site = site; }

        public async Task LoadManifest() => Manifest = new JavaScriptSerializer().Deserialize<Manifest>(await new WebClient().DownloadStringTaskAsync(site + "manifest.json"));

        public async Task<List<string>> Install(GameDef game, string dir, List<ModDef> mods)
        {
            LoaderDef ld;
            // Asks only when the manifest names a loader for this game and its files are missing
            // or differ. A refusal throws before anything is downloaded.
            if (Manifest.Loaders.TryGetValue(game.Loader, out ld) && !Check.Loader(dir, ld).Ok)
            {
                if (!Ask(game.Name + " needs " + ld.Name + " " + ld.Version + ".\nInstall it into " + dir + "?"))
                    throw new InstallException("Nothing installed.");
                // Prepending makes the loader's files download first and gives the loader its own
                // line in the result.
                mods = mods.Prepend(ld).ToList();
            }
            foreach (var m in mods)
                foreach (var path in m.Files.Keys)
                {
                    Log("Downloading " + m.Id + "/" + path);
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, path)));
                    // The URL is site + id + "/" + path, so the site must end with a slash.
                    await new WebClient().DownloadFileTaskAsync(site + m.Id + "/" + path, Path.Combine(dir, path));
                }
            return mods.Select(m => m.Id + " " + m.Version + " installed in " + game.Name).ToList();
        }

        public List<string> Remove(GameDef game, string dir, List<ModDef> mods)
        {
            // Deletes only files that exist. Folders stay, and the loader is not removed here.
            foreach (var file in mods.SelectMany(m => m.Files.Keys).Select(p => Path.Combine(dir, p)).Where(File.Exists)) File.Delete(file);
            return mods.Select(m => m.Id + " removed from " + game.Name).ToList();
        }
    }
}
