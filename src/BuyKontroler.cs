/*
 * Runs a purchase confirmation dialog. No, the close button and Escape hide it, while Yes asks the
 * Android activity to start a purchase through KlikNaKupi. kontrola blocks all of the dialog's
 * input from the Yes click until Zavrseno arrives. Kupi.cs sends Zavrseno on both a finished and a
 * failed purchase, and Zavrseno re-enables input and hides the dialog.
 */
using UnityEngine;
using System.Collections;

public class BuyKontroler : MonoBehaviour {

    public GameObject DugmeYes;
    public GameObject DugmeNo;
    public GameObject DugmeIksic;

    /// <summary>
    /// False while a purchase is pending. Update ignores clicks and Escape until Zavrseno resets
    /// it.
    /// </summary>
    bool kontrola=true;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (Input.GetMouseButtonDown(0) && kontrola)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform == DugmeNo.transform)
                {

                    gameObject.SetActive(false);
                }
                else if (hit.transform == DugmeIksic.transform)
                {

                    gameObject.SetActive(false);
                }
                else if(hit.transform == DugmeYes.transform)
                {
                    StartCoroutine(Kupi());
                }
             
                
            }

        }
        if (Input.GetKeyDown(KeyCode.Escape) && kontrola)
        {
            gameObject.SetActive(false);


        }
    }
   IEnumerator Kupi()
    {

        Debug.Log("KlikNaKupi");
        // Cleared before the native call so a second Yes click cannot start another purchase.
        kontrola = false;
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call("KlikNaKupi");
            }
        }
        yield return null;
       
        

    }
    /// <summary>
    /// Called by message from Kupi on both success and error.
    /// </summary>
    public void Zavrseno()
    {
        kontrola = true;
        gameObject.SetActive(false);
    }
}
