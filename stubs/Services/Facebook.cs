// Plain stand-in for the Prime31 Facebook plug-in (a sign-in service). A session opens for the user of
// the setting FB_USER ("id:name") with the permissions asked; dialogs, which are Facebook's own UI, are
// printed; graph requests go to the stand-in server at GAME_SERVER, naming the session user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public enum FacebookSessionDefaultAudience { None, OnlyMe, Friends, Everyone }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action reauthorizationSucceededEvent;
	internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
	internal static void Reauthorized() { reauthorizationSucceededEvent?.Invoke(); }
}

public static class FacebookAndroid
{
	internal static string user;
	static readonly List<object> permissions = new List<object>();

	static void Print(string text) { Console.WriteLine("[Facebook] " + text); }
	public static void init(bool printDebug) { Print("init"); }
	public static bool isSessionValid() { return user != null; }

	public static void loginWithPublishPermissions(string[] permissions)
	{
		string who = UnityEngine.Settings.Get("FB_USER");
		if (who == null || !who.Contains(":")) { Print("login cancelled: no FB_USER set"); return; }
		user = who;
		FacebookAndroid.permissions.Clear();
		FacebookAndroid.permissions.AddRange(permissions);
		Print("logged in as " + who + " with " + string.Join(",", permissions));
		Engine.Post(FacebookManager.SessionOpened);
	}

	/// <summary>
	/// The defaultAudience argument is not used here, whereas the plug-in hands it to Facebook as
	/// the audience for posts the app publishes.
	/// </summary>
	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		if (user == null) return;
		foreach (string p in permissions) if (!FacebookAndroid.permissions.Contains(p)) FacebookAndroid.permissions.Add(p);
		Print("reauthorized with " + string.Join(",", permissions));
		Engine.Post(FacebookManager.Reauthorized);
	}

	internal static void Clear() { user = null; permissions.Clear(); }

	public static List<object> getSessionPermissions() { return new List<object>(permissions); }

	public static void logout()
	{
		Print("logged out");
		user = null;
		permissions.Clear();
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		Print("dialog " + dialogType + ": " + string.Join("; ", options.Select(o => o.Key + "=" + o.Value)));
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	public void graphRequest(string graphPath, Action<string, object> completionHandler)
	{
		graphRequest(graphPath, Prime31.HTTPVerb.GET, null, completionHandler);
	}

	public void graphRequest(string graphPath, Prime31.HTTPVerb httpMethod, Action<string, object> completionHandler)
	{
		graphRequest(graphPath, httpMethod, null, completionHandler);
	}

	// The callback gets (error, result) on the game's main thread; result.ToString() is the JSON text.
	public void graphRequest(string graphPath, Prime31.HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		string path = "/" + graphPath.TrimStart('/');
		string url = WWW.Target(path) + (path.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(FacebookAndroid.user ?? "");
		var request = new HttpRequestMessage(new HttpMethod(httpMethod.ToString()), url);
		if (parameters != null)
			request.Content = new FormUrlEncodedContent(parameters.Select(p => new KeyValuePair<string, string>(p.Key, Convert.ToString(p.Value))));
		Engine.Track(Send(request, completionHandler));
	}

	static async Task Send(HttpRequestMessage request, Action<string, object> completionHandler)
	{
		string error = null, result = null;
		try
		{
			using (HttpResponseMessage response = await WWW.client.SendAsync(request))
			{
				string body = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode) result = body; else error = (int)response.StatusCode + " " + body;
			}
		}
		catch (Exception ex) { error = ex.Message; }
		if (completionHandler != null) Engine.Post(() => completionHandler(error, result));
	}
}

namespace Prime31
{
	public enum HTTPVerb { GET, POST, PUT, DELETE }

	public static class Utils
	{
		public static void logObject(object obj) { Console.WriteLine("[Facebook] " + (obj == null ? "null" : obj.ToString())); }
	}
}
