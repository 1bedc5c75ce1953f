using System;
using System.IO;
using System.Windows.Forms;

namespace MiniRadioPlusWin
{
    /// <summary>
    /// The main window: every stored station as Title and Genre, and a menu with the commands.
    /// </summary>
    public class MainForm : Form
    {
        DB db = new DB();
        ListView listView;

        public MainForm()
        {
            Text = "MiniRadioPlus";
            Width = 500;
            Height = 400;
            listView = new ListView()
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false
            };
            listView.Columns.Add("Title", 250);
            listView.Columns.Add("Genre", 150);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("About", null, (sender, e) => { new AboutDialog(); });

            Controls.Add(listView);
            Controls.Add(menu);
            MainMenuStrip = menu;
            db.RadioFromDb2ListView(listView, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stations.db"));
        }
    }
}
