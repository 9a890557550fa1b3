// Stand-in for ImageCircle.Forms.Plugin's CircleImage (the package is not served here): an Image;
// clipping it to a circle was the platform renderer's part.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
