using System;
using System.Windows.Forms;

namespace MiniRadioPlusWin
{
    /// <summary>
    /// Constructing this shows the version box at once; there is nothing else to call.
    /// </summary>
    class AboutDialog
    {
        public AboutDialog()
        {
            MessageBox.Show("v" +
                 System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + Environment.NewLine
                 + "© Eldenex Ralririx, 2019.", "About");
        }
    }
}
