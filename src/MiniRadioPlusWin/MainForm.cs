/*
 * Lists the stored radio stations from stations.db beside the program and plays the chosen one
 * through LibVLC. One DB instance serves every command: ShowStations gives it the database path
 * and refills the list, and Add and Remove write through it and then refill. Activating a row uses
 * its title as the key to look up the stream address and the logo.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LibVLCSharp.Shared;

namespace MiniRadioPlusWin
{
    /// <summary>
    /// The main window: every stored station as Title and Genre, and a menu with the commands.
    /// </summary>
    public class MainForm : Form
    {
        DB db = new DB();
        ListView listView;
        /// <summary>
        /// One LibVLC instance backs both the player and every Media built for playback.
        /// </summary>
        LibVLC libVLC = new LibVLC();
        MediaPlayer player;

        public MainForm()
        {
            Text = "MiniRadioPlus";
            Width = 500;
            Height = 400;
            listView = new ListView()
            {
                Dock = DockStyle.Left,
                Width = 390,
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false
            };
            listView.Columns.Add("Title", 250);
            listView.Columns.Add("Genre", 120);
            PictureBox logo = new PictureBox()
            {
                Left = 395,
                Top = 30,
                Size = new Size(90, 90),
                SizeMode = PictureBoxSizeMode.StretchImage
            };
            // The player is created once and each Play hands it a new Media, so Stop always acts
            // on the station chosen last.
            player = new MediaPlayer(libVLC);
            listView.ItemActivate += (sender, e) =>
            {
                string title = listView.SelectedItems[0].Text;
                player.Play(new Media(libVLC, db.GetUrlFromDB(title), FromType.FromLocation));
                logo.Image = db.GetLogoFromDb(title);
            };
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("Add", null, (sender, e) =>
            {
                string station = AddDialog.AddDialog.ShowDialogs();
                // An empty answer means the dialog was closed without confirming, so nothing is
                // saved.
                if (station == "") return;
                // The answer holds seven fields joined by '|': the sixth is the Base64 logo and
                // the seventh must parse as an integer.
                string[] fields = station.Split('|');
                db.AddToDb(fields[0], fields[1], fields[2], fields[3], fields[4], fields[5], int.Parse(fields[6]));
                ShowStations();
            });
            menu.Items.Add("Remove", null, (sender, e) =>
            {
                if (listView.SelectedItems.Count == 0) return;
                db.RemovFromDb(listView.SelectedItems[0].Text);
                ShowStations();
            });
            menu.Items.Add("Stop", null, (sender, e) => { player.Stop(); });
            menu.Items.Add("About", null, (sender, e) => { new AboutDialog(); });

            Controls.Add(listView);
            Controls.Add(logo);
            Controls.Add(menu);
            MainMenuStrip = menu;
            ShowStations();
        }

        void ShowStations()
        {
            // The list is cleared first so that a refill after Add or Remove shows only what the
            // database now holds.
            listView.Items.Clear();
            db.RadioFromDb2ListView(listView, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stations.db"));
        }
    }
}
