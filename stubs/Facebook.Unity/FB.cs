// Stand-in for the Facebook sign-in and sharing service: it initializes at once and prints what it
// was asked to share.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: app activated");
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Action callback)
        {
            Debug.Log("Facebook: share " + contentURL);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
