// Plain stand-ins for the analytics (Flurry), push (JPush) and ad services: they print what they are asked.
using System.Collections.Generic;
using System.Linq;

public static class FlurryAndroid
{
	static void Print(string text) { System.Console.WriteLine("[Flurry] " + text); }
	public static void onStartSession(string apiKey, bool initializeInAppPurchasing, bool enableTestAds) { Print("start session " + apiKey); }
	public static void onEndSession() { Print("end session"); }
	public static void setUserID(string userId) { Print("user id " + userId); }
	public static void logEvent(string eventName) { Print("event " + eventName); }
	public static void logEvent(string eventName, bool isTimed) { Print("event " + eventName + (isTimed ? " (timed)" : "")); }
	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		Print("event " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
	}
}

public static class AdvertisementHandler
{
	public static void ShowAds() { System.Console.WriteLine("[Ads] show"); }
	public static void HideAds() { System.Console.WriteLine("[Ads] hide"); }
}

namespace JPush
{
	public static class JPushBinding
	{
		public static void isQuit() { System.Console.WriteLine("[JPush] quit"); }
	}
}
