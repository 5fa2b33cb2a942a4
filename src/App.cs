/*
 * Holds the shared settings: the site address, the link scheme, and the per-user data folder where
 * the installer copy is saved.
 */
using System;
using System.IO;

namespace TalsaNo
{
    /// <summary>Settings that options may change.</summary>
    static class App
    {
        public static string Site = "http://localhost:8000/", Scheme = "talsano";
        public static string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TalsaNo");
        public static string SavedExe => Path.Combine(DataDir, "Installer.exe");
    }
}
