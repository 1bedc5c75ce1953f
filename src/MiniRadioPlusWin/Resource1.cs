using System.Drawing;

namespace MiniRadioPlusWin
{
    /// <summary>
    /// The images embedded in the program.
    /// </summary>
    internal class Resource1
    {
        /// <summary>
        /// The add dialog's "drop a logo here" picture. The art is missing: a plain placeholder.
        /// </summary>
        internal static Image dragImage
        {
            get { return Image.FromStream(typeof(Resource1).Assembly.GetManifestResourceStream("MiniRadioPlusWin.dragImage.png")); }
        }
    }
}
