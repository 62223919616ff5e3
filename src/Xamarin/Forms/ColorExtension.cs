/*
 * Formats a Color as #AARRGGBB with alpha first; each 0–1 component is scaled to 0–255 and
 * truncated, e.g. 0.5 becomes 127 (7F).
 */
using Xamarin.Forms;

namespace Xamarin.Forms
{
    public static class ColorExtension
    {
        public static string ToHex(this Color color)
        {
            int red = (int) (color.R*255);
            int green = (int) (color.G*255);
            int blue = (int) (color.B*255);
            int alpha = (int) (color.A*255);
            return $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";
        }
    }
}
