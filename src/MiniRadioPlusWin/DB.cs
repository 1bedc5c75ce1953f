/*
 * Reads and writes radio stations in a SQLite table named stations. RadioFromDb2ListView opens the
 * connection held in sqliteConnection, and the other methods reuse it, so it must run first.
 * Lookups match titles with LIKE and keep the last matching row. Logos are stored as Base64 text.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.IO;
namespace MiniRadioPlusWin
{
    public class DB
    {
        /// <summary>
        /// Stays null until RadioFromDb2ListView assigns it.
        /// </summary>
        public SQLiteConnection sqliteConnection;

        public void RadioFromDb2ListView(ListView listView, string dbname)
        {
            // Each call opens a new connection and assigns it to the shared field.
            sqliteConnection = new SQLiteConnection(@"URI=file:" +  dbname);
            sqliteConnection.Open();

            string stm = "SELECT * FROM stations";
            var cmd = sqliteConnection.CreateCommand();
            cmd.CommandText = stm;
            try
            {
                SQLiteDataReader rdr = cmd.ExecuteReader();

                // The same array is reused for every row, which works because ListViewItem builds
                // its subitems from the strings when it is constructed; the columns are title,
                // then genre.
                string[] itemStrings = new string[2];
                while (rdr.Read())
                {
                    itemStrings[0] = rdr["title"].ToString();
                    itemStrings[1] = rdr["genre"].ToString();
                    ListViewItem listItem = new ListViewItem(itemStrings);
                    listView.Items.Add(listItem);
                }
                rdr.Close();
            }
            catch (SQLiteException ex)
            {
                MessageBox.Show(ex.Message);
            }
            cmd.Dispose();
            
        }

        public string GetUrlFromDB(string name)
        {
            string url = "";
            var cmd = sqliteConnection.CreateCommand();
            // With LIKE, any % or _ in the name act as wildcards, and by default SQLite compares
            // ASCII letters without regard to case; with no match, the method returns "".
            cmd.CommandText = "SELECT * FROM stations WHERE title LIKE @name";
            cmd.Parameters.AddWithValue("@name", name);

            SQLiteDataReader rdr = cmd.ExecuteReader();

            while (rdr.Read())
            {
                url = rdr["stream_url"].ToString();
            }
            rdr.Close();
            cmd.Dispose();
            return url;
        }

        public System.Drawing.Image GetLogoFromDb(string name)
        {
            string logoBase64="";
            var cmd = sqliteConnection.CreateCommand();
            cmd.CommandText = "SELECT * FROM stations WHERE title LIKE @name";
            cmd.Parameters.AddWithValue("@name", name);
            SQLiteDataReader rdr = cmd.ExecuteReader();

            while (rdr.Read())
            {
                logoBase64 = rdr["logo"].ToString();
            }
            rdr.Close();
            cmd.Dispose();
            // A station saved without a logo, or a name with no match, has no image.
            if (logoBase64 == "") return null;
            // The stream is left open because GDI+ needs the source stream for the whole lifetime
            // of the image.
            byte[] imageBytes = System.Convert.FromBase64String(logoBase64);
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            System.Drawing.Image img = System.Drawing.Image.FromStream(ms, true);
            return img;

        }

        /// <summary>
        /// Adds one row; the logo is expected as Base64 text, matching what GetLogoFromDb decodes.
        /// </summary>
        public void AddToDb(string title, string stream_url, string country, string genre, string url, string logo, int counter)
        {
            var cmd = sqliteConnection.CreateCommand();
            cmd.CommandText = @"INSERT INTO stations(title,stream_url,country,genre,url,logo,counter) VALUES(
        	@title,@stream_url,@country,@genre,@url,@logo,0);";
            cmd.Parameters.AddWithValue("@title", title);
            cmd.Parameters.AddWithValue("@stream_url", stream_url);
            cmd.Parameters.AddWithValue("@country", country);
            cmd.Parameters.AddWithValue("@genre", genre);
            cmd.Parameters.AddWithValue("@url", url);
            cmd.Parameters.AddWithValue("@logo", logo);
            cmd.ExecuteNonQuery();
        }

        public void RemovFromDb(string title)
        {
            var cmd = sqliteConnection.CreateCommand();
            // Unlike the LIKE lookups, this uses exact equality, and it removes every row with
            // that title.
            cmd.CommandText = "DELETE FROM stations WHERE title=@title";
            cmd.Parameters.AddWithValue("@title", title);
            cmd.ExecuteNonQuery();
        }
    }
}
