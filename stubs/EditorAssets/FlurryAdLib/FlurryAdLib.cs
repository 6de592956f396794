// Stand-in for the ad-analytics editor asset's namespace, written from its caller in src/
// (appSpotPreDownload imports it and uses nothing from it). Not the asset's code.
namespace FlurryAdLib
{
	internal static class Namespace { }
}
