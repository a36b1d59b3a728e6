/*
 * Links scene flow to the Android host activity. InitGame moves from the SceneNum.Splash scene to
 * SceneNum.Menu, and onClosedAds resumes the loss sequence in the game scene through
 * Galavana.StartLostEnd. The static methods call the same-named methods on the current activity
 * obtained from UnityPlayer.
 */
using UnityEngine;

public class Invoker : MonoBehaviour {

    public void InitGame()
    {
        if(Application.loadedLevel == SceneNum.Splash)
        {
            Application.LoadLevel(SceneNum.Menu);
        }
    }

    public void onClosedAds()
    {    
        if (Application.loadedLevel == SceneNum.Game)
        {
            // Has an effect only if Galavana.Lost stored its instance; otherwise StartLostEnd does
            // nothing.
            Galavana.StartLostEnd();
        }
    }

   
    public static void InvokeShowAds()
    {
        Debug.Log("InvokeShowAds");
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call("InvokeShowAds");
            }
        }
    }

    public static void InvokeOpenSplashScreen(bool showAds)
    {
        Debug.Log("InvokeShowAds");
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Passes showAds through as the single argument of the activity's method.
                obj_Activity.Call("InvokeOpenSplashScreen",showAds);
            }
        }
    }
    
}
