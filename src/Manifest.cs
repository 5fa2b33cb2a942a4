/*
 * Gives the shape of the site's manifest.json, which the serializer fills by matching field names.
 * Games and mods are looked up by id, and the lookup returns null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalsaNo
{
    /// <summary>The site's manifest.json.</summary>
    class Manifest
    {
        public string InstallerVersion;
        public List<GameDef> Games;
        public Dictionary<string, LoaderDef> Loaders;
        public List<ModDef> Mods;
        public GameDef Game(string id) => Games.FirstOrDefault(g => g.Id == id);
        public ModDef Mod(string id) => Mods.FirstOrDefault(m => m.Id == id);
    }

    /// <summary>
    /// Dir is the game's folder under steamapps\common, and Loader is a key into Manifest.Loaders.
    /// </summary>
    class GameDef { public string Id, Name, Dir, Loader; }

    /// <summary>Files: path -> MD5 in hex.</summary>
    class ModDef { public string Id, Game, Version; public Dictionary<string, string> Files; }

    class LoaderDef : ModDef { public string Name; }

    class InstallException : System.Exception { public InstallException(string message) : base(message) { } }
}
