/*
 * Contract for requesting, checking and showing an interstitial ad unit.
 */
namespace VKApp
{
    public interface IGoogleInterstitialLoader
    {
        void RequestNewInterstitial(string AdUnitId);

        bool IsLoaded();

        void Show();
    }
}
