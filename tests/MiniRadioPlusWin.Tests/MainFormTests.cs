/*
 * Drives MainForm against the real stations.db, keeping the file's bytes at construction and
 * writing them back in Dispose so each test starts from the shipped file. A modal dialog blocks
 * the click that opens it, so OnDialog queues its handling on a timer before the click, and
 * AddStation uses that to fill in and confirm the add dialog. Protected handlers such as
 * OnDragEnter and OnItemActivate are raised through reflection rather than real input. Assertions
 * on exact row lists rely on the shipped file holding no stations.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LibVLCSharp.Shared;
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
            // Gives store the database path through the list-filling call, with a throwaway
            // ListView, before any test writes through it.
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
            // A Windows Forms timer ticks on the UI thread, and the modal dialog's own message
            // loop keeps it ticking while ShowDialog blocks; ticks that come before the dialog
            // opens find nothing and wait.
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                // The timer is stopped before act so the handler runs only once.
                timer.Stop();
                act(dialog);
            };
            timer.Start();
        }

        // Fills the add dialog's boxes in order, lets drop act on its picture box, and clicks Ok.
        static void AddStation(MainForm form, string[] fields, Action<PictureBox> drop = null)
        {
            OnDialog(dialog =>
            {
                TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                // Boxes are filled in control order, so with fewer fields than boxes the remaining
                // boxes keep whatever the dialog put there.
                for (int i = 0; i < fields.Length; i++) boxes[i].Text = fields[i];
                if (drop != null) drop(dialog.Controls.OfType<PictureBox>().Single());
                dialog.Controls.OfType<Button>().Single().PerformClick();
            });
            // The handler is registered first because this click does not return until the dialog
            // closes.
            Command(form, "Add").PerformClick();
        }

        static void Call(object target, Type type, string method, object args)
        {
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new[] { args });
        }

        static DragDropEffects Drag(Control control, string handler, IDataObject data)
        {
            // All effects are allowed and Effect starts as None, so the returned value shows what
            // the handler chose.
            DragEventArgs args = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Call(control, typeof(Control), handler, args);
            return args.Effect;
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
                // Reads the box's text from its private field msgbox_text, then closes the box so
                // the click can return.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            });
            Command(new MainForm(), "About").PerformClick();

            // The text must begin with v, the assembly version and a line break.
            Assert.StartsWith("v" + typeof(MainForm).Assembly.GetName().Version + Environment.NewLine, text);
        }

        [Fact]
        public void AddSavesTheConfirmedStationAndClosingAddsNothing()
        {
            MainForm form = new MainForm();
            // Closing without Ok must leave the list empty.
            OnDialog(dialog => dialog.Close());
            Command(form, "Add").PerformClick();
            Assert.Empty(Rows(form));

            AddStation(form, new[] { "Jazz FM", "http://127.0.0.1/jazz", "UK", "Jazz", "http://127.0.0.1/" });

            Assert.Equal(new[] { "Jazz FM|Jazz" }, Rows(form));
            SQLiteDataReader row = new SQLiteCommand("SELECT * FROM stations", store.sqliteConnection).ExecuteReader();
            Assert.True(row.Read());
            // Five fields were typed, and the stored row ends with an empty sixth column and 0 in
            // the seventh.
            Assert.Equal("Jazz FM|http://127.0.0.1/jazz|UK|Jazz|http://127.0.0.1/||0",
                string.Join("|", Enumerable.Range(0, 7).Select(i => row[i].ToString())));
        }

        [Fact]
        public void DroppedImageShowsAndIsSavedAsBase64Png()
        {
            string file = Path.Combine(Path.GetTempPath(), "logo.gif");
            using (Bitmap image = new Bitmap(12, 7)) image.Save(file, ImageFormat.Gif);
            // The start values are the opposite of the expected ones, so the asserts fail if the
            // drop callback never runs.
            DragDropEffects refused = DragDropEffects.All, accepted = DragDropEffects.None;
            Size shown = Size.Empty;

            AddStation(new MainForm(), new[] { "Jazz FM" }, pictureBox =>
            {
                // Plain text naming the file must be refused; only a FileDrop list is accepted.
                refused = Drag(pictureBox, "OnDragEnter", new DataObject(DataFormats.Text, file));
                IDataObject files = new DataObject(DataFormats.FileDrop, new[] { file });
                accepted = Drag(pictureBox, "OnDragEnter", files);
                Drag(pictureBox, "OnDragDrop", files);
                shown = pictureBox.Image.Size;
            });

            Assert.Equal(DragDropEffects.None, refused);
            Assert.Equal(DragDropEffects.All, accepted);
            Assert.Equal(new Size(12, 7), shown);
            Image logo = store.GetLogoFromDb("Jazz FM");
            // The GIF on disk is stored as a PNG, at the same 12 by 7 size.
            Assert.Equal(ImageFormat.Png, logo.RawFormat);
            Assert.Equal(new Size(12, 7), logo.Size);
        }

        [Fact]
        public void RemoveDeletesTheSelectedStationAndNothingWithoutSelection()
        {
            store.AddToDb("Jazz FM", "http://127.0.0.1/jazz", "UK", "Jazz", "", "", 0);
            store.AddToDb("Rock One", "http://127.0.0.1/rock", "US", "Rock", "", "", 0);
            MainForm form = new MainForm();
            // Showing the form creates the ListView's handle, so setting Selected below is
            // reflected in SelectedItems.
            form.Show();
            Command(form, "Remove").PerformClick();
            // Remove with nothing selected must leave both rows.
            Assert.Equal(2, Rows(form).Length);

            List(form).Items[0].Selected = true;
            Command(form, "Remove").PerformClick();

            Assert.Equal(new[] { "Rock One|Rock" }, Rows(form));
            // GetUrlFromDB gives an empty string for a title that is no longer stored.
            Assert.Equal("", store.GetUrlFromDB("Jazz FM"));
        }

        [Fact]
        public void ChoosingAStationPlaysItAndShowsItsLogoAndStopStops()
        {
            // Three seconds of 8 kHz 8-bit mono silence.
            string wav = Path.Combine(Path.GetTempPath(), "silence.wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(wav)))
            {
                // The header describes 8000 samples a second on one 8-bit channel, so 24000 data
                // bytes last three seconds; the RIFF size counts the 36 bytes of WAVE, fmt and
                // data headers plus the data.
                w.Write("RIFF".ToCharArray()); w.Write(36 + 24000); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
                w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                // Byte 128 is the midpoint of unsigned 8-bit samples, which is silence.
                w.Write("data".ToCharArray()); w.Write(24000); w.Write(Enumerable.Repeat((byte)128, 24000).ToArray());
            }
            string url = new Uri(wav).AbsoluteUri;
            using (Bitmap image = new Bitmap(12, 7))
                store.AddToDb("Jazz FM", url, "", "", "", AddDialog.AddDialog.ImageToBase64(image, ImageFormat.Png), 0);
            // Rock One has no logo, so choosing it later must clear the picture box.
            store.AddToDb("Rock One", url, "", "", "", "", 0);
            MainForm form = new MainForm();
            form.Show();
            // The player is read through reflection so the test can check its state and media.
            MediaPlayer player = (MediaPlayer)typeof(MainForm).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            PictureBox logo = form.Controls.OfType<PictureBox>().Single();
            Action<int> choose = row =>
            {
                List(form).Items[row].Selected = true;
                Call(List(form), typeof(ListView), "OnItemActivate", EventArgs.Empty);
                // Playback starts asynchronously, so this waits up to five seconds for Playing or
                // Error before any assertion.
                System.Threading.SpinWait.SpinUntil(() => player.IsPlaying || player.State == VLCState.Error, 5000);
            };

            choose(0);
            Assert.Equal(new Size(12, 7), logo.Image.Size);
            Assert.Equal(url, player.Media.Mrl);
            Assert.Equal(VLCState.Playing, player.State);

            Command(form, "Stop").PerformClick();
            Assert.Equal(VLCState.Stopped, player.State);

            choose(1);
            Assert.Null(logo.Image);
            // Switching stations reuses the same player, which must be playing again after Stop.
            Assert.Equal(VLCState.Playing, player.State);
        }
    }
}
