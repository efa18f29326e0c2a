// Stand-in for the Unity engine: the social platforms namespace, which the game names in a using
// directive and does not call.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
}
