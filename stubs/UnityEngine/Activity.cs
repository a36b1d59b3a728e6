// Stand-in for the Android player activity that the scripts reach through
// AndroidJavaClass("com.unity3d.player.UnityPlayer")'s currentActivity: it prints each call with its
// arguments and answers as the real activity does, by a message to the object of that name.
// Billing always answers unpaid (Greska); only a test's own call sends Kupljeno.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void Call(string methodName, params object[] args)
        {
            Host.Say("activity: " + methodName + "(" + string.Join(", ", args) + ")");
            switch (methodName)
            {
                case "KlikNaKupi": Answer("Kupi", "Greska"); break;
                case "InvokeShowAds": Answer("Invoker", "onClosedAds"); break;
                case "InvokeOpenSplashScreen": Answer("Invoker", "InitGame"); break;
                case "Challenge": Answer("ChallengeHolder", "PoslaoChallenge"); break;
            }
        }

        static void Answer(string objectName, string methodName)
        {
            var g = GameObject.Find(objectName);
            if (g == null) Host.Say("activity: no object " + objectName);
            else g.SendMessage(methodName, "");
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
