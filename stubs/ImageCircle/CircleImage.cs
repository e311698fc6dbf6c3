// Stand-in for the ImageCircle.Forms.Plugin package (not served here): an Image with the border
// properties the XAML sets; the stand-in screen draws no pixels.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public int BorderThickness { get; set; }
        public Color BorderColor { get; set; }
    }
}
