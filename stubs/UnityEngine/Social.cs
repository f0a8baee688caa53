// Stand-in for the sign-in service (Game Center / Play Games leaderboards behind UnityEngine.Social): it never signs in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) { Engine.Print("social: sign-in refused (stand-in)"); callback?.Invoke(false); }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Print("social: score " + score + " for " + board + " not reported (stand-in)");
            callback?.Invoke(false);
        }
        public static void ShowLeaderboardUI() => Engine.Print("social: no leaderboard to show (stand-in)");
    }
}
