// Stand-in for ZXing.Net.Mobile, which no registry serves. The app imports ZXing.Mobile but uses
// none of its types; this type only makes the namespace exist.
namespace ZXing.Mobile
{
    internal static class Placeholder
    {
    }
}
