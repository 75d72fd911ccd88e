// Stand-in for the Google Mobile Ads Unity plugin's GoogleMobileAds.Api types (not on this
// machine): only the banner position that the game names; ads are not rebuilt.
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6,
    }
}
