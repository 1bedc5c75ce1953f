using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MiniRadioPlusWin.Tests
{
    /// <summary>
    /// Drives the main window as a user would, on the stations.db beside the program; each test
    /// puts the shipped file back as it was.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        static readonly string DbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stations.db");
        readonly byte[] shipped = File.ReadAllBytes(DbPath);
        readonly DB store = new DB();

        public MainFormTests()
        {
            store.RadioFromDb2ListView(new ListView(), DbPath);
        }

        public void Dispose()
        {
            File.WriteAllBytes(DbPath, shipped);
        }

        static ListView List(MainForm form)
        {
            return form.Controls.OfType<ListView>().Single();
        }

        static string[] Rows(MainForm form)
        {
            return List(form).Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text).ToArray();
        }

        static ToolStripItem Command(MainForm form, string text)
        {
            return form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
        }

        // Hands the next modal window to act, from a timer, since ShowDialog blocks the test.
        static void OnDialog(Action<Form> act)
        {
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Stop();
                act(dialog);
            };
            timer.Start();
        }

        [Fact]
        public void StartListsEveryStoredStationAsTitleAndGenre()
        {
            store.AddToDb("Jazz FM", "http://127.0.0.1/jazz", "UK", "Jazz", "", "", 0);
            store.AddToDb("Rock One", "http://127.0.0.1/rock", "US", "Rock", "", "", 0);

            Assert.Equal(new[] { "Jazz FM|Jazz", "Rock One|Rock" }, Rows(new MainForm()));
        }

        [Fact]
        public void AboutShowsTheVersionBox()
        {
            string text = null;
            OnDialog(box =>
            {
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            });
            Command(new MainForm(), "About").PerformClick();

            Assert.StartsWith("v" + typeof(MainForm).Assembly.GetName().Version + Environment.NewLine, text);
        }
    }
}
