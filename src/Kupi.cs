/*
 * Receives purchase results. Kupljeno records the in-app flag, unlocks the buy dialog with
 * Zavrseno, calls the activity's Obustavi and reloads the scene; Greska only unlocks the dialog.
 * Other scripts reach Obustavi through GameObject.Find("Kupi").
 */
using UnityEngine;

public class Kupi : MonoBehaviour
{
    public GameObject BuyHolder;
    void Start()
    {

    }
    void Update()
    {
    }
    public void Kupljeno(string s)
    {

        PlayerPrefs.SetInt("inapp", 1);
        
        BuyHolder.SendMessage("Zavrseno");
        GameObject.Find("Kupi").SendMessage("Obustavi");
        // Reloading the current scene makes its scripts' Start run again and read the new "inapp"
        // value.
        Application.LoadLevel(Application.loadedLevel);
    }
    public void Greska(string p)
    {

        BuyHolder.SendMessage("Zavrseno");
    }
    public void Obustavi()
    {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call("Obustavi");
            }
        }
    }
}
