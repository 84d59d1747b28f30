// Stand-in for the Unity engine: the Social API interfaces (namespace UnityEngine.SocialPlatforms) that the
// GooglePlayGames stand-in implements; src only reads localUser.authenticated.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
	}
}
