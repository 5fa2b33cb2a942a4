/*
 * Entry point for the installer, which runs either as a windowed app or as a console tool.
 * Arguments are split into named options, bare flags and positional words, and the site,
 * data-directory and scheme overrides are written to App before either mode starts. With --cli,
 * the first positional word picks a command. Register and unregister run at once, while other
 * commands load the manifest and then detect, list, install or remove mods. Exit codes are 0 on
 * success, 2 for a missing or unknown game, mod or folder, and 1 when an exception escapes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalsaNo
{
    static class Program
    {
        [DllImport("kernel32.dll")] static extern bool AttachConsole(int pid);

        /// <summary>
        /// Usage: Installer.exe [--site url] [--data-dir dir] [--scheme name] [--screenshot file]
        ///        Installer.exe --cli detect|list|install|remove ... [--game id] [--game-dir dir] [--yes] [--log file]
        ///        Installer.exe --cli register|unregister
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            var opts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var rest = new List<string>();
            var flags = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "--cli", "--yes" };
            for (int i = 0; i < args.Length; i++)
            {
                // Any "--" word not in flags takes the next word as its value, even if that word
                // also starts with "--". Flags, and a final option with nothing after it, get "1".
                // For example, "--cli install foo --yes" gives cli=1, yes=1 and rest=[install,
                // foo].
                if (args[i].StartsWith("--") && !flags.Contains(args[i]) && i + 1 < args.Length) opts[args[i]] = args[++i];
                else if (args[i].StartsWith("--")) opts[args[i]] = "1";
                else rest.Add(args[i]);
            }
            string site, dataDir, scheme;
            if (opts.TryGetValue("--site", out site)) App.Site = site;
            // The data directory is made absolute against the current working directory.
            if (opts.TryGetValue("--data-dir", out dataDir)) App.DataDir = Path.GetFullPath(dataDir);
            if (opts.TryGetValue("--scheme", out scheme)) App.Scheme = scheme;

            // Blocks on the async command so that its result becomes the process exit code.
            if (opts.ContainsKey("--cli")) return Cli(rest, opts).GetAwaiter().GetResult();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string shot;
            opts.TryGetValue("--screenshot", out shot);
            Application.Run(new MainForm(App.Site, Links.ModFromArgs(rest), shot));
            return 0;
        }

        static async Task<int> Cli(List<string> rest, Dictionary<string, string> opts)
        {
            // -1 attaches to the parent process's console, so output from a windowed executable
            // reaches the terminal that started it.
            try { AttachConsole(-1); } catch (EntryPointNotFoundException) { }
            string logFile; opts.TryGetValue("--log", out logFile);
            // Every message goes to the console and, when --log is given, is also appended as a
            // UTF-8 line.
            Action<string> say = s => { Console.WriteLine(s); if (logFile != null) File.AppendAllText(logFile, s + Environment.NewLine, Encoding.UTF8); };
            var core = new Installer(App.Site) { Log = say };
            bool yes = opts.ContainsKey("--yes");
            // Questions are never put to the user; the answer is the --yes flag, and the question
            // is logged on one line with the outcome.
            core.Ask = q => { say("? " + q.Replace("\n", " ") + (yes ? "  -> yes (--yes)" : "  -> no (add --yes to agree)")); return yes; };
            string cmd = rest.FirstOrDefault() ?? "detect";
            try
            {
                // These two commands return before the manifest is loaded.
                if (cmd == "register") { Links.TurnOn(say); say("Links on: " + Links.IsOn() + " -> " + App.SavedExe); return 0; }
                if (cmd == "unregister") { Links.TurnOff(); say("Links on: " + Links.IsOn()); return 0; }
                await core.LoadManifest();
                say("Manifest: " + core.Manifest.Mods.Count + " mods, installer " + core.Manifest.InstallerVersion);
                if (cmd == "detect")
                {
                    say("Steam libraries: " + string.Join(" | ", Steam.Libraries()));
                    foreach (var g in core.Manifest.Games)
                    {
                        string d = Steam.Find(g);
                        // ld stays null when the game's loader has no entry in Loaders.
                        LoaderDef ld; core.Manifest.Loaders.TryGetValue(g.Loader, out ld);
                        say(g.Name + ": " + (d ?? "not found") + " | " + Check.Loader(d, ld).Text);
                    }
                    say("RML core: " + (File.Exists(Check.RmlCore) ? Check.RmlCore : "not found"));
                    say("Links on: " + Links.IsOn());
                    return 0;
                }
                ModDef only = rest.Count > 1 ? core.Manifest.Mod(rest[1]) : null;
                string gameId;
                // An explicit --game wins; otherwise the game comes from the mod named in the
                // second positional word.
                var game = opts.TryGetValue("--game", out gameId) ? core.Manifest.Game(gameId) : core.Manifest.Game(only != null ? only.Game : null);
                if (game == null) { say("Say which game with --game <id> (" + string.Join(", ", core.Manifest.Games.Select(g => g.Id)) + ")."); return 2; }
                string gameDir = Resolve(opts, game);
                if (cmd == "list")
                {
                    LoaderDef ld; core.Manifest.Loaders.TryGetValue(game.Loader, out ld);
                    say(game.Name + " @ " + (gameDir ?? "not found") + " | " + Check.Loader(gameDir, ld).Text);
                    foreach (var m in core.Manifest.Mods.Where(m => m.Game == game.Id)) say("  " + m.Id + " " + m.Version + ": " + Check.StatusText(Check.Mod(gameDir, m)));
                    return 0;
                }
                if (only == null) { say("Unknown mod. Use: list --game " + game.Id); return 2; }
                if (gameDir == null) { say(game.Name + " wasn't found; pass --game-dir <folder>."); return 2; }
                // An unknown command is only reported after the game, mod and folder checks have
                // passed. It is thrown so the handler below prints it and returns 1.
                var done = cmd == "install" ? await core.Install(game, gameDir, new List<ModDef> { only })
                         : cmd == "remove" ? core.Remove(game, gameDir, new List<ModDef> { only })
                         : throw new InstallException("Unknown command: " + cmd);
                foreach (var s in done) say("• " + s);
                return 0;
            }
            catch (Exception ex) { say("✗ " + (ex is InstallException ? ex.Message : ex.ToString())); return 1; }
        }

        /// <summary>
        /// An explicit --game-dir skips the Steam lookup completely.
        /// </summary>
        static string Resolve(Dictionary<string, string> opts, GameDef g) { string d; return opts.TryGetValue("--game-dir", out d) ? d : Steam.Find(g); }
    }
}
