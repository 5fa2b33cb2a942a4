/*
 * Shows every manifest mod with its status in a checked list and runs Install or Remove on the
 * checked ones, logging each result. The manifest loads when the form is first shown, and the mod
 * passed in is then checked. When a screenshot path is given, the form saves its client area to
 * that file and closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TalsaNo
{
    /// <summary>Every mod with its status; Install and Remove for the checked ones.</summary>
    class MainForm : Form
    {
        readonly Installer core;
        readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public MainForm(string site, string mod, string shot)
        {
            Text = "Installer"; Size = new Size(600, 400);
            var log = new TextBox { Dock = DockStyle.Bottom, Height = 100, Multiline = true };
            core = new Installer(site) { Log = s => log.AppendText(s + "\r\n"), Ask = q => MessageBox.Show(q, Text, MessageBoxButtons.YesNo) == DialogResult.Yes };
            Button install = new Button { Text = "Install" }, remove = new Button { Text = "Remove" };
            install.Click += (s, e) => Run(true); remove.Click += (s, e) => Run(false);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, Controls = { install, remove } };
            // The list is added first so that its Fill docking takes the space left by the two
            // bottom-docked controls.
            Controls.AddRange(new Control[] { list, buttons, log });
            Shown += async (s, e) =>
            {
                try { await core.LoadManifest(); Fill(m => m.Id == mod); }
                catch (Exception ex) { core.Log("✗ " + ex.Message); }
                if (shot == null) return;
                // Lets pending paints run so the list is drawn before the screen is copied.
                Application.DoEvents();
                // Mono's DrawToBitmap paints no child controls.
                var r = RectangleToScreen(ClientRectangle);
                var bmp = new Bitmap(r.Width, r.Height);
                Graphics.FromImage(bmp).CopyFromScreen(r.Location, Point.Empty, r.Size);
                bmp.Save(shot); Close();
            };
        }

        void Fill(Func<ModDef, bool> on)
        {
            // Items are added in manifest order, so item index i is Manifest.Mods[i]. Run relies
            // on this.
            list.Items.Clear();
            foreach (var m in core.Manifest.Mods)
            {
                var game = core.Manifest.Game(m.Game);
                list.SetItemChecked(list.Items.Add(m.Id + " " + m.Version + ", " + game.Name + ": " + Check.StatusText(Check.Mod(Steam.Find(game), m))), on(m));
            }
        }

        async void Run(bool install)
        {
            var on = list.CheckedIndices.Cast<int>().Select(i => core.Manifest.Mods[i]).ToList();
            // Each mod is handled on its own, so one failure is logged and the rest still run.
            foreach (var m in on)
                try
                {
                    var game = core.Manifest.Game(m.Game);
                    string dir = Steam.Find(game) ?? throw new InstallException(game.Name + " wasn't found.");
                    var mods = new List<ModDef> { m };
                    foreach (var line in install ? await core.Install(game, dir, mods) : core.Remove(game, dir, mods)) core.Log("• " + line);
                }
                catch (Exception ex) { core.Log("✗ " + ex.Message); }
            // Refilling rereads every status and keeps the same mods checked. When nothing is
            // checked, the list stays as it was.
            if (on.Any()) Fill(on.Contains);
        }
    }
}
