/*
 * Each property builds a new Bitmap on every read from the embedded resource
 * Quasaren.Minedex.PPT.Properties.Images.<property name>.png, so renaming a property changes which
 * PNG it loads.
 */
using System.Drawing;

namespace Quasaren.Minedex.PPT.Properties
{
    /// <summary>
    /// Ribbon images, read from the PNGs embedded from Properties/Images.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap headImg => Load(nameof(headImg));
        internal static Bitmap store => Load(nameof(store));
        internal static Bitmap material => Load(nameof(material));
        internal static Bitmap collection => Load(nameof(collection));
        internal static Bitmap offline => Load(nameof(offline));
        internal static Bitmap setting => Load(nameof(setting));
        internal static Bitmap feedback => Load(nameof(feedback));
        internal static Bitmap update => Load(nameof(update));

        private static Bitmap Load(string name)
        {
            // GetManifestResourceStream gives null when no resource has that name, and the Bitmap
            // constructor then throws, so a property without a matching PNG fails when it is read.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream($"Quasaren.Minedex.PPT.Properties.Images.{name}.png"));
        }
    }
}
