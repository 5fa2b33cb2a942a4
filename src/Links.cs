/*
 * Registers the running executable, copied into the data folder, as the per-user handler for the
 * scheme's links, and reads the mod id back out of a link passed as an argument.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalsaNo
{
    /// <summary>The SCHEME: links, kept in the registry.</summary>
    static class Links
    {
        static string Key => @"Software\Classes\" + App.Scheme;
        /// <summary>
        /// The quoted %1 makes Windows pass the whole link as one argument.
        /// </summary>
        static string Command => "\"" + App.SavedExe + "\" \"%1\"";

        public static string ModFromArgs(IEnumerable<string> args) =>
            args.FirstOrDefault(a => a.StartsWith(App.Scheme + ":"))?.Substring(App.Scheme.Length + 1).Trim('/');

        public static void TurnOn(Action<string> say)
        {
            Directory.CreateDirectory(App.DataDir);
            File.Copy(typeof(Links).Assembly.Location, App.SavedExe, true);
            say("Saved " + App.SavedExe);
            var key = Registry.CurrentUser.CreateSubKey(Key);
            key.SetValue("", "URL:" + App.Scheme);
            key.SetValue("URL Protocol", "");
            key.CreateSubKey(@"shell\open\command").SetValue("", Command);
        }

        public static void TurnOff() => Registry.CurrentUser.DeleteSubKeyTree(Key, false);

        /// <summary>
        /// Reports on only when the stored command exactly matches the current executable path.
        /// </summary>
        public static bool IsOn() => Registry.GetValue(@"HKEY_CURRENT_USER\" + Key + @"\shell\open\command", "", null) as string == Command;
    }
}
