// Stand-in for HtmlLabel.Forms.Plugin's HtmlLabel (the package is not served here): a Label whose
// Text holds HTML; turning the markup into formatted text was the platform renderer's part, so
// the host shows Text as it is.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
