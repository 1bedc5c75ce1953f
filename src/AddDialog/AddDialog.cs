/*
 * Builds a modal form that collects a new radio station's details and a logo dropped onto a
 * picture box, and returns them as one pipe-separated string. ShowDialogs clears the shared static
 * base64String and wires the drag handlers to the static pictureBox. When a file is dropped, the
 * drop handler re-encodes it as PNG through ImageToBase64 and stores the result in base64String.
 * ShowDialogs reads that value after the form closes with OK, and returns an empty string for any
 * other result. Because this state is static, each call replaces the picture box and clears the
 * logo left by the previous call.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;
using System.Data.SQLite;
using System.IO;
using System.Drawing.Imaging;

namespace AddDialog
{
    public static  class AddDialog
    {
        static PictureBox pictureBox;
        /// <summary>
        /// Holds the last dropped logo as PNG Base64, or empty when no file was dropped; that empty
        /// value becomes an empty logo field in the result.
        /// </summary>
        public static string  base64String;
        public static string ShowDialogs()
        {
          
            // Reset here so a logo dropped during an earlier call is not returned again.
            base64String = "";
            Form AddDialog = new Form()
            {
                Width = 500,
                Height = 150,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                Text = "Add new radiostation",
                StartPosition = FormStartPosition.CenterScreen
            };
            Label lblTitle = new Label() { Left = 10, Top = 5, Text = "Title:", Size = new System.Drawing.Size(70, 23) };
            Label lblStreamUrl = new Label() { Left = 10, Top = 30, Text = "Stream url:", Size = new System.Drawing.Size(70, 23) };
            Label lblCountry = new Label() { Left = 10, Top = 55, Text = "Country:", Size = new System.Drawing.Size(70, 23) };
            Label lblGenre = new Label() { Left = 10, Top = 80, Text = "Genre:", Size = new System.Drawing.Size(70, 23) };
            Label lblWebsite = new Label() { Left = 10, Top = 105, Text = "Web site:", Size = new System.Drawing.Size(70, 23) };
            TextBox txtTitle = new TextBox() { Left = 100, Top = 0, Width = 270 };
            TextBox txtStreamUrl = new TextBox() { Left = 100, Top = 25, Width = 270 };
            TextBox txtCountry = new TextBox() { Left = 100, Top = 50, Width = 270 };
            TextBox txtGenre = new TextBox() { Left = 100, Top = 75, Width = 270 };
            TextBox txtWebsite = new TextBox() { Left = 100, Top = 100, Width = 270 };
            pictureBox = new PictureBox()
            {
                Left = 390,
                Top = 5,
                Size = new System.Drawing.Size(90, 90),
                BackgroundImage = MiniRadioPlusWin.Resource1.dragImage,
                BackgroundImageLayout = ImageLayout.Stretch,
                AllowDrop = true
                 
            };
 
            pictureBox.DragEnter += new DragEventHandler(pictureBox_DragEnter);
            pictureBox.DragDrop += new DragEventHandler(pictureBox_DragDrop);

            // Setting DialogResult to OK makes ShowDialog return OK when this button closes the
            // form.
            Button confirmation = new Button() { Text = "Ok", Left = 390, Width = 90, Top = 100, DialogResult = DialogResult.OK };
            confirmation.Click += (sender, e) => { AddDialog.Close(); };
    
            AddDialog.Controls.AddRange(new Control[] { lblTitle, lblStreamUrl, lblCountry, lblGenre, lblWebsite });
            AddDialog.Controls.Add(pictureBox);
            AddDialog.Controls.Add(txtTitle);
            AddDialog.Controls.Add(txtStreamUrl);
            AddDialog.Controls.Add(txtCountry);
            AddDialog.Controls.Add(txtGenre);
            AddDialog.Controls.Add(txtWebsite); 
            AddDialog.Controls.Add(confirmation);
            // Pressing Enter in any text box confirms the dialog the same way as clicking Ok.
            AddDialog.AcceptButton = confirmation;
            // The text boxes are read inside the using block, before the form and its controls are
            // disposed.
            using (AddDialog)
            {
                if (AddDialog.ShowDialog() != DialogResult.OK) return "";
                // Field order is title, stream url, country, genre, website, logo, then a literal
                // 0; for example, title "A", stream "B", genre "Pop" and no logo give
                // "A|B||Pop|||0".
                return txtTitle.Text + "|" + txtStreamUrl.Text + "|" + txtCountry.Text + "|" + txtGenre.Text + "|" + txtWebsite.Text+"|"+base64String+"|"+"0";
            }
        }

        private static void pictureBox_DragDrop(object sender, DragEventArgs e)
        {
            // A drop can carry several paths, and each one overwrites base64String and the
            // displayed image, so the last file wins.
            string[] s1 = (string[])e.Data.GetData(DataFormats.FileDrop);
            foreach (string s in s1)
            {
                 // The file is re-encoded as PNG whatever its original format; this copy is
                 // disposed, and a second load below stays alive for display in the picture box.
                 using (Image image = Image.FromFile(s))
                     base64String = ImageToBase64(image, ImageFormat.Png);
                 pictureBox.Image = Image.FromFile(s);
            }
        }
        public static string ImageToBase64(Image image, System.Drawing.Imaging.ImageFormat format)
        {
            // The image is saved into memory, and the stream's bytes are then turned into Base64
            // text.
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }
        }
        /// <summary>
        /// Only file drops get an effect; any other data leaves Effect at None, so the drop is
        /// refused and DragDrop never fires.
        /// </summary>
        static void pictureBox_DragEnter(object sender, DragEventArgs e)
        {
            // if the dragged data is a file, show a drag cursor
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effect = DragDropEffects.All;
        }
    }
}
