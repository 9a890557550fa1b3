// Stand-in for Syncfusion's SyncfusionThemeDictionary (assembly Syncfusion.Core.XForms, not served
// here): a ResourceDictionary into which a page merges the keys that theme its Syncfusion controls.
using Xamarin.Forms;

namespace Syncfusion.XForms.Themes
{
    public class SyncfusionThemeDictionary : ResourceDictionary
    {
    }
}
