// Stand-in for the Google Play Games sign-in (addon.social): connects at once as this machine's user name.
using System;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesSocial
    {
        public bool isConnected;
        public string id;

        public static string UserName { get { return Environment.GetEnvironmentVariable("USER") ?? Environment.UserName; } }

        public void SignIn()
        {
            id = UserName;
            isConnected = true;
            Debug.Log("Signed in as " + id);
        }
    }
}
