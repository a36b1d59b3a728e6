/*
 * Lets the player compose a four-colour combination by clicking colour buttons, shows each pick as
 * a ball under ParentZaChallKomb, and hands the four colour indices to the Android activity's
 * Challenge method. Update handles every click: a raycast from the mouse finds a colour button, a
 * placed ball, the backspace button or the send button. The arrays postavljeno, Zabrisanje and
 * boje share one slot index. Slot j holds its filled flag, its spawned ball and its colour index.
 * Escape and backspace both clear the slots and deactivate this panel. PoslaoChallenge also closes
 * the panel, and on its first call it credits bulbs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BirajKomb : MonoBehaviour {
   public GameObject sendchallenge;
   public GameObject backspace;
   public Transform ParentZaChallKomb;

    /// <summary>
    /// Button i pairs with prefabovi[i], and i itself is the colour index stored in boje and sent
    /// to the activity.
    /// </summary>
    public GameObject[] dugmiciboje = new GameObject[6];
    public GameObject[] prefabovi = new GameObject[6];
   
    private int indeks = 0;
    private bool kontrolerkraja = false;
    private bool jednom = false;

   private GameObject loptica;
    public GameObject Get3Bulbs;
   
    private int[] boje = new int[4];
    private GameObject[] Zabrisanje = new GameObject[4];
    private bool[] postavljeno = new bool[4];

    /// <summary>
    /// Only the x of each entry is read; the y used on placement is fixed at 0.088.
    /// </summary>
    private Vector3[] pozicije = new Vector3[] { new Vector3(-0.210f, 0.088f, 0.000f), new Vector3(-0.072f, 0.000f, 0.000f), new Vector3(0.066f, 0.000f, 0.000f), new Vector3(0.204f, 0.000f, 0.000f) };

   
   
    void Start() {
        
      }
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Notifies the object named "Kupi", which forwards Obustavi to the Android activity.
            GameObject.Find("Kupi").SendMessage("Obustavi");
            for (int i = 0; i < 4; i++) {
                postavljeno[i] = false;
                // A slot that was never filled has a null entry, so it is checked before Destroy.
                if (Zabrisanje[i]!=null && Zabrisanje[i].activeSelf) {
                    Destroy(Zabrisanje[i]);
                }
            }
            this.gameObject.SetActive(false);
        }
      if (Input.GetMouseButtonDown(0)) {
         RaycastHit hit;
         Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
         if (Physics.Raycast(ray, out hit)) {
            for (int i = 0; i < 6; i++) {
               if (hit.transform == dugmiciboje[i].transform && kontrolerkraja == false) {
                  // jednom lets only the first free slot take the click. With slots 0 and 2
                  // filled, clicking colour 3 fills slot 1, then jednom is false and slot 3 is
                  // skipped.
                  jednom = true;
                  for (int j = 0; j < 4; j++) {
                     if (postavljeno[j] == false && jednom == true) {
                        jednom = false;
                        postavljeno[j] = true;
                        Zabrisanje[j] = Instantiate(prefabovi[i]);
                        Zabrisanje[j].transform.parent = ParentZaChallKomb.transform;
                        Zabrisanje[j].transform.localPosition = new Vector3(pozicije[j].x, 0.088f, 0.0f);
                        Zabrisanje[j].transform.tag = "x";
                        boje[j] = i;
                     }
                  }
               }
            }
            // Clicking a placed ball frees its slot. postavljeno is tested first, so a freed
            // slot's destroyed ball is never touched.
            for (int i = 0; i < 4; i++) {
               if (postavljeno[i] == true && hit.transform == Zabrisanje[i].transform) {
                  kontrolerkraja = false;
                  postavljeno[i] = false;
                  Destroy(Zabrisanje[i]);
               }
            }
            if (indeks > 3) {
               kontrolerkraja = true;
            }
            if (hit.transform == backspace.transform) {
                for (int i = 0; i < 4; i++) {
                    postavljeno[i] = false;
                    if (Zabrisanje[i] != null && Zabrisanje[i].activeSelf) {
                        Destroy(Zabrisanje[i]);
                    }
                }
                this.gameObject.SetActive(false);
            }
            // Sending is allowed only while all four slots hold a colour.
            if (hit.transform == sendchallenge.transform && postavljeno[0] && postavljeno[1] && postavljeno[2] && postavljeno[3]) {
               StartCoroutine(posaljiChall());
            }
         }
      }
   }
    /// <summary>
    /// Makes the native call and then yields one frame.
    /// </summary>
    IEnumerator posaljiChall() {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {            
                    obj_Activity.Call("Challenge", boje[0], boje[1], boje[2], boje[3]);
                }
            }
        yield return null;
    }
    public void Logovanje() {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
                obj_Activity.Call("facebook", 2);
            }
        }
    }
    /// <summary>
    /// Ignores its argument and forwards to Logovanje.
    /// </summary>
    public void Kraj(string x) {
        Logovanje();
    }
    public void PoslaoChallenge(string x)
    {
        
        // The bonus is paid only while "poslao" is not 1. A missing "sijalice" key reads as 10, so
        // a first send leaves 13.
        if (PlayerPrefs.GetInt("poslao") != 1)
        {            
            int sijalice = PlayerPrefs.GetInt("sijalice", 10);
            sijalice += 3;
            PlayerPrefs.SetInt("sijalice", sijalice);
            Get3Bulbs.SetActive(false);
        }
        
        // Set unconditionally, so every later send skips the bonus.
        PlayerPrefs.SetInt("poslao", 1);        
        this.gameObject.SetActive(false);
    }
   

}
