// Stand-in for Rg.Plugins.Popup's MoveAnimationOptions (the package is not served here): where a
// popup's animation starts and ends.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Bottom
    }
}
