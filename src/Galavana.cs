/*
 * Runs one round of a code-breaking game. A secret four-peg code over six colours is read from a
 * stored challenge or rolled at random. The player fills rows of four pegs by clicking colour
 * buttons, and each confirmed row is scored with black and white markers. Update sends clicks to
 * peg placement or removal, to row confirmation through KrajLinije, or to pause. A full match
 * starts Won, and more than eight confirmed rows without one start Lost, which may show an ad
 * through Invoker before LostEnd runs. Score, high score, win count and a bulb counter with a
 * one-day refill time persist in PlayerPrefs.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Galavana : MonoBehaviour
{


   //elementi glavne scene
   public Transform Tatko;
   /// <summary>
   /// One row transform per guess, indexed by indekslinija, so placed pegs land in the current row.
   /// </summary>
   public Transform[] TatkoLinija;
   public Transform ParentZaTackice;
   public GameObject[] dugmiciboje = new GameObject[6];
   public GameObject[] prefabovi = new GameObject[6];

   private GameObject tackica;
   private int indekslinija = 0;
   /// <summary>
   /// iznakipoz counts pegs with the right colour in the right place; samoznak counts the right
   /// colour in the wrong place. Both are reset at the end of KrajLinije.
   /// </summary>
   private int iznakipoz = 0;
   private int samoznak = 0;
   private int[] boje = new int[4];
   private int[] kombinacija = new int[4];
   /// <summary>
   /// Working copy of the code. Matched entries are overwritten so no code peg is counted twice.
   /// </summary>
   private int[] temp = new int[4];
    public TextMesh namestu;
    public TextMesh vanmesta;
    public TextMesh skor;
    private int poeni = 0;

    /// <summary>
    /// Only x is read: the horizontal offsets of the four peg slots within a row.
    /// </summary>
    private Vector3[] pozicije = new Vector3[] { new Vector3(-1.72f, 0.000f, 0.000f), new Vector3(-0.14f, 0.000f, 0.000f), new Vector3(1.43f, 0.000f, 0.000f), new Vector3(3.000f, 0.000f, 0.000f) };

    /// <summary>
    /// Marker grid: each row gets a 2x2 block of markers spaced razlikamalax by razlikamalay, and
    /// rows are razlikavelikay apart.
    /// </summary>
    private float tackica1y = -6.6f;
   private float razlikamalay = 0.75f;
   private float tackica1x = -3.24f;
   private float razlikavelikay = 1.98f;
   private float razlikamalax = 0.77f;

    public GameObject CrnaTackaPrefab;
    public GameObject BelaTackaPrefab;
   public GameObject TatkoZaKombinaciju;
   private GameObject LopticaKomb;
   [SerializeField]
   public GameObject YouWon;
    [SerializeField]
    public GameObject YouLost;
    public TextMesh poeniWon;
   public TextMesh poeniLost;

   [SerializeField]
   public GameObject Tabla;
   [SerializeField]
   public GameObject UkljucenaS;
   [SerializeField]
   public GameObject IskljucenaS;
    [SerializeField]
    public GameObject Provera;
    [SerializeField]
    public GameObject KrajHolder;
    public GameObject ChallengeHolder;

    //za kraj igrice
    private bool kraj = true;
     public GameObject DugmeOK;
    public GameObject DugmePauza;
    public GameObject HolderPauza;
     private bool jednom = false;
    /// <summary>
    /// Set once any row has been confirmed; copied into "klik" whenever the pause panel opens.
    /// </summary>
    private bool Kliknuto = false;
    [SerializeField]
    public GameObject HolderRate;
    [SerializeField]
     public GameObject HolderSijalice;
    [SerializeField]
    public GameObject HolderSubmitScore;

    private GameObject[] Zabrisanje = new GameObject[4];
    private bool[] postavljeno = new bool[4];
    static public GameObject HolderRateObj;
    static public bool wonnow;
    private bool onAppPause;
    /// <summary>
    /// Set by Lost just before LostEnd is due and cleared by StartLostEnd, so LostEnd starts at
    /// most once per loss.
    /// </summary>
    static Galavana thisObj;
    /// <summary>
    /// Static, so it keeps counting across scene reloads within a run. Only the first loss can show
    /// an ad.
    /// </summary>
    static private int countLost = 0;

    void Start()
    {        
        HolderRateObj = HolderRate;
        // "zvuk" equal to 1 turns sound on; any other value or a missing key mutes it.
        if (PlayerPrefs.GetInt("zvuk") == 1)
        {
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }       
        // Won stores the score under "skor" and LostEnd zeroes it, so a winning streak keeps
        // adding points across rounds.
        if (PlayerPrefs.HasKey("skor"))
        {
            poeni = PlayerPrefs.GetInt("skor");
            skor.text = poeni.ToString();
        }
        else
        {
            PlayerPrefs.SetInt("skor", 0);
            skor.text = "0";
        }

        
        if (PlayerPrefs.HasKey("challenge"))
        {
            // A pending challenge supplies the code from "boja1".."boja4". The flag is then
            // cleared and those keys are overwritten with random colours.
            if (PlayerPrefs.GetInt("challenge") == 1)
            {
                kombinacija[0] = PlayerPrefs.GetInt("boja1");
                kombinacija[1] = PlayerPrefs.GetInt("boja2");
                kombinacija[2] = PlayerPrefs.GetInt("boja3");
                kombinacija[3] = PlayerPrefs.GetInt("boja4");

                PlayerPrefs.SetInt("challenge", 0);

                PlayerPrefs.SetInt("boja1", UnityEngine.Random.Range(0, 6));
                PlayerPrefs.SetInt("boja2", UnityEngine.Random.Range(0, 6));
                PlayerPrefs.SetInt("boja3", UnityEngine.Random.Range(0, 6));
                PlayerPrefs.SetInt("boja4", UnityEngine.Random.Range(0, 6));


            }
            else
            {
                for (int i = 0; i < 4; i++)
                {

                    kombinacija[i] = UnityEngine.Random.Range(0, 6);
                }
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {

                kombinacija[i] = UnityEngine.Random.Range(0, 6);
            }
        }

        // Shows the code as balls at x = -0.55 + 1.58*i under TatkoZaKombinaciju; the last one
        // lands at x = 4.19.
        for (int i= 0; i<4;i++)
        {
            float teslenovskix = -0.55f + i * 1.58f;
            LopticaKomb = Instantiate(prefabovi[kombinacija[i]], new Vector3(teslenovskix, 9.93f, 0.000f), Quaternion.identity);
            LopticaKomb.transform.parent = TatkoZaKombinaciju.transform;
        }
        GameObject.Find("Kupi").SendMessage("Obustavi");
        PlayerPrefs.SetInt("izdruge", 1);

    }
    void OnApplicationPause()
    {
        // Pause is skipped when an end, rate or submit panel is already open.
        if (!YouWon.activeSelf && !YouLost.activeSelf && !HolderRate.activeSelf && !HolderSubmitScore.activeSelf)
        {
            if (PlayerPrefs.GetInt("inapp") != 1)
            {
                // Marks that the pause panel came from the app pausing. The next Escape then
                // clears the mark and notifies "Kupi" instead of pausing again.
                onAppPause = true;
            }
            if (Kliknuto)
            {
                PlayerPrefs.SetInt("klik", 1);
            }
            else
            {
                PlayerPrefs.SetInt("klik", 0);
            }
            HolderPauza.SetActive(true);
        }
        
    }
    // Update is called once per frame
    void Update()
    {
        // Escape pauses by freezing time and opening the pause panel, unless an end, rate or
        // submit panel is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && !YouWon.activeSelf && !YouLost.activeSelf && !HolderRate.activeSelf && !HolderSubmitScore.activeSelf)
        {
            if (!onAppPause)
            {
                Time.timeScale = 0;
                if (Kliknuto)
                {
                    PlayerPrefs.SetInt("klik", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("klik", 0);
                }
                HolderPauza.SetActive(true);
            }
            else
            {
                onAppPause = false;
                GameObject.Find("Kupi").SendMessage("Obustavi");
            }
            
        }
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                for (int i = 0; i < 6; i++)
                {
                    // Colour clicks are ignored while the end or challenge panel is open.
                    if (hit.transform == dugmiciboje[i].transform && !KrajHolder.activeSelf && !ChallengeHolder.activeSelf)
                    {                       
                        jednom = true;
                        for (int j = 0; j < 4; j++)
                        {
                            if (postavljeno[j] == false && jednom == true)
                            {
                                jednom = false;
                                postavljeno[j] = true;
                                Zabrisanje[j] = Instantiate(prefabovi[i]);
                                Zabrisanje[j].transform.parent = TatkoLinija[indekslinija].transform;
                                Zabrisanje[j].transform.localPosition = new Vector3(pozicije[j].x, 0.000f, 0.000f);
                                boje[j] = i;
                            }
                        }
                    }

                }
                for (int i = 0; i < 4; i++)
                {
                    if (postavljeno[i] == true && hit.transform == Zabrisanje[i].transform)
                    {
                        DugmeOK.SetActive(false);
                        postavljeno[i] = false;
                        Destroy(Zabrisanje[i]);
                    }
                }
               

                // The OK button appears only once all four slots of the row are filled.
                if(postavljeno[0] && postavljeno[1] && postavljeno[2] && postavljeno[3])
                {
                    DugmeOK.SetActive(true);
                }

                if (hit.transform == DugmeOK.transform)
                {
                    Kliknuto = true;
                    DugmeOK.SetActive(false);
                    // Moves OK up to the next row before KrajLinije increments the row. From row 0
                    // it goes to y = -1.3 + 1.98*1 = 0.68.
                    DugmeOK.transform.localPosition = new Vector3(-3.06f, -1.3f + razlikavelikay * (indekslinija + 1), 0f);
                    KrajLinije();

                }
                else if (hit.transform == DugmePauza.transform) {
                    Time.timeScale = 0;
                    if (Kliknuto)
                    {
                        PlayerPrefs.SetInt("klik", 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("klik", 0);
                    }
                    HolderPauza.SetActive(true);
                }               

            }
        }
        // indekslinija reaches 8 after eight confirmed rows. kraj stops Lost if a win on that row
        // already started Won.
        if (indekslinija > 7 && !YouWon.activeSelf && kraj == true)
        {
            StartCoroutine(Lost());
            kraj = false;
        }
    }
    /// <summary>
    /// Static so Invoker can resume the loss sequence after an ad closes. It does nothing unless
    /// Lost has stored thisObj.
    /// </summary>
    public static void StartLostEnd()
    {
        if (thisObj)
        {
            thisObj.StartCoroutine(thisObj.LostEnd());
            thisObj.HolderPauza.SetActive(false);
            thisObj = null;
        }
    }
     /// <summary>
     /// Plays the board animation and waits 2 s. On the first loss in a run without the in-app
     /// purchase it shows an ad and leaves LostEnd to the ad-closed callback; otherwise it runs
     /// LostEnd at once.
     /// </summary>
     IEnumerator Lost()
    {
        wonnow = false;
        Tabla.GetComponent<Animation>().Play("AnimacijaZaTablu");
        yield return new WaitForSeconds(2f);
        thisObj = this;
        countLost++;
       
        if (countLost == 1 && PlayerPrefs.GetInt("inapp") != 1)
        {
            Invoker.InvokeShowAds();
        } else { Galavana.StartLostEnd(); }
        
    }
    IEnumerator LostEnd()
    {
            DugmeOK.SetActive(false);
            KrajHolder.SetActive(true);
            // The score is capped at 999999 before it is stored or compared.
            if (poeni > 999999)
            {
                poeni = 999999;
            }         
            // Beating the stored high score opens the submit panel; otherwise the loss panel
            // shows. With no stored high score, any positive score also opens the submit panel.
            if (PlayerPrefs.HasKey("high"))
            {
                int highscore = PlayerPrefs.GetInt("high");
                if (highscore < poeni)
                {
                    PlayerPrefs.SetInt("high", poeni);
                    HolderSubmitScore.SetActive(true);
                }
                else { PlayerPrefs.SetInt("skor", 0);
                    YouLost.SetActive(true);
                }
            }
            else
            {
                PlayerPrefs.SetInt("high", poeni);
                if (poeni > 0)
                {
                    HolderSubmitScore.SetActive(true);
                }
                else {
                    YouLost.SetActive(true);
                }
            }
        poeniLost.text = poeni.ToString();
        PlayerPrefs.SetInt("skor", 0);
        // Without the in-app purchase each loss costs one bulb, and a missing counter starts at
        // 10.
        if (PlayerPrefs.GetInt("inapp") != 1)
        {
            if (!PlayerPrefs.HasKey("sijalice"))
            {
                PlayerPrefs.SetInt("sijalice", 10);
            }
            int BrojSijalica = PlayerPrefs.GetInt("sijalice");
            BrojSijalica--;
            PlayerPrefs.SetInt("sijalice", BrojSijalica);
            DateTime vremereseta;
            // When the count drops from 10 to 9, a refill time one day ahead is stored as a
            // DateTime binary string.
            if (BrojSijalica == 9)
            {
                vremereseta = System.DateTime.Now.AddDays(1);
                PlayerPrefs.SetString("vreme", vremereseta.ToBinary().ToString());
            }

            PlayerPrefs.SetInt("sijalice", BrojSijalica);

            // While below 10, a passed refill time restores the counter to 10.
            if (BrojSijalica < 10)
            {
                long temp1 = Convert.ToInt64(PlayerPrefs.GetString("vreme"));
                vremereseta = System.DateTime.FromBinary(temp1);
                TimeSpan razlika = vremereseta.Subtract(DateTime.Now);
                if (razlika.CompareTo(TimeSpan.Zero) < 0)
                {
                    PlayerPrefs.SetInt("sijalice", 10);
                }
            }
        }
        else { HolderSijalice.transform.position = new Vector3(HolderSijalice.transform.position.x, 6.36f, HolderSijalice.transform.position.z); }
        // Blinks the bulb ten times: off for 0.01*i s, then on for 0.2 - 0.02*i s. At i = 0 that
        // is 0 s and 0.2 s, at i = 9 it is 0.09 s and 0.02 s, and it ends switched off.
        for (int i = 0; i < 10; i++)
        {

            UkljucenaS.SetActive(false);
            IskljucenaS.SetActive(true);
            yield return new WaitForSeconds(0.01f * i);
            UkljucenaS.SetActive(true);
            IskljucenaS.SetActive(false);
            yield return new WaitForSeconds((0.2f - 0.02f * i));

        }
        IskljucenaS.SetActive(true);
        UkljucenaS.SetActive(false);
        yield return null;
    }
    /// <summary>
    /// After the same animation and 2 s wait, counts the win, raises the high score if beaten, and
    /// keeps the score in "skor" for the next round.
    /// </summary>
    IEnumerator Won()
    {
        wonnow = true;
        Tabla.GetComponent<Animation>().Play("AnimacijaZaTablu");
        yield return new WaitForSeconds(2f);
        DugmeOK.SetActive(false);
        KrajHolder.SetActive(true);
        if (PlayerPrefs.HasKey("pobede"))
        {
            int brpob = PlayerPrefs.GetInt("pobede");
            brpob++;
            PlayerPrefs.SetInt("pobede", brpob);
        }
        else { PlayerPrefs.SetInt("pobede", 1); }


        YouWon.SetActive(true);
        if (poeni > 999999)
        {
            poeni = 999999;
        }

        if (PlayerPrefs.HasKey("high"))
        {
            int highscore = PlayerPrefs.GetInt("high");
            if (highscore < poeni)
            {
                PlayerPrefs.SetInt("high", poeni);
            }
        }
        else
        {
            PlayerPrefs.SetInt("high", poeni);
        }
        PlayerPrefs.SetInt("skor", poeni);
        poeniWon.text = poeni.ToString();
        yield return null;

    }

    /// <summary>
    /// Scores the current row only when all four slots are filled, then advances to the next row.
    /// </summary>
    public void KrajLinije()
    {
        if (postavljeno[0] && postavljeno[1] && postavljeno[2] && postavljeno[3])
        {
            indekslinija++;
            for (int i = 0; i < 4; i++)
            {
                temp[i] = kombinacija[i];
            }



            // Exact matches first. Code entries become 100 and guess entries 200, values outside
            // 0..5 that never match a colour or each other.
            for (int i = 0; i < 4; i++)
            {
                if (boje[i] == temp[i])
                {
                    iznakipoz++;
                    temp[i] = 100;
                    boje[i] = 200;
                }
            }



            // Each remaining guess peg claims at most one unused code peg. For code 1,2,3,4 and
            // guess 1,3,5,2 this gives 1 exact match and 2 colour-only matches.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (boje[i] == temp[j])
                    {
                        samoznak++;
                        temp[j] = 100;
                        boje[i] = 200;
                    }

                }
            }
            // Win bonus is 10000 over the square of whole seconds since the level loaded; 10 s
            // gives 100 and 50 s gives 4.
            if (iznakipoz == 4)
            {
                int bonuspoen = 0;
                int vreme = 0;
                vreme = (int)Time.timeSinceLevelLoad;
                bonuspoen = 10000 / (vreme*vreme);
                // Earlier rows pay more: 200 on the first row down to 10 on the eighth.
                switch (indekslinija)
                {
                    case 1:
                        {
                            poeni += 200;

                            break;
                        }
                    case 2:
                        {
                            poeni += 100;
                            break;
                        }
                    case 3:
                        {
                            poeni += 75;
                            break;
                        }
                    case 4:
                        {
                            poeni += 50;
                            break;
                        }
                    case 5:
                        {
                            poeni += 30;
                            break;
                        }
                    case 6:
                        {
                            poeni += 20;
                            break;
                        }
                    case 7:
                        {
                            poeni += 15;
                            break;
                        }
                    case 8:
                        {
                            poeni += 10;
                            break;
                        }

                }
                poeni += bonuspoen;
                PlayerPrefs.SetInt("skor", poeni);
                if (kraj == true)
                {
                    StartCoroutine(Won());
                    kraj = false;
                }
            }
            Debug.Log("pogodjenih i mesta i znaka : " + iznakipoz + "    a pogodjenih samo znaka : " + samoznak);
            namestu.text = iznakipoz.ToString();
            vanmesta.text = samoznak.ToString();

            // Black markers take slots 0..iznakipoz-1 and white markers continue from slot k. Slot
            // 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right. Row 1, slot 1 lands at
            // (-2.47, -5.85).
            int k = 0;

            for (k = 0; k < iznakipoz; k++)
            {
                if (k == 0)
                {
                    tackica = Instantiate(CrnaTackaPrefab, new Vector3(tackica1x, tackica1y + razlikamalay + (indekslinija - 1) * razlikavelikay, 0.000f), Quaternion.identity);
                }
                else if (k == 1)
                {
                    tackica = Instantiate(CrnaTackaPrefab, new Vector3(tackica1x + razlikamalax, (tackica1y + razlikamalay + ((indekslinija - 1) * razlikavelikay)), 0.000f), Quaternion.identity);
                }
                else if (k == 2)
                {
                    tackica = Instantiate(CrnaTackaPrefab, new Vector3(tackica1x, tackica1y + ((indekslinija - 1) * razlikavelikay), 0.000f), Quaternion.identity);
                }
                else if (k == 3)
                {
                    tackica = Instantiate(CrnaTackaPrefab, new Vector3(tackica1x + razlikamalax, (tackica1y + ((indekslinija - 1) * razlikavelikay)), 0.000f), Quaternion.identity);
                }
                tackica.transform.parent = ParentZaTackice.transform;
            }

            for (int i = k; i < samoznak + k; i++)
            {
                   if (i == 0)
                {
                    tackica = Instantiate(BelaTackaPrefab, new Vector3(tackica1x, tackica1y + razlikamalay + (indekslinija - 1) * razlikavelikay, 0.000f), Quaternion.identity);
                }
                else if (i == 1)
                {
                    tackica = Instantiate(BelaTackaPrefab, new Vector3(tackica1x + razlikamalax, (tackica1y + razlikamalay + ((indekslinija - 1) * razlikavelikay)), 0.000f), Quaternion.identity);
                }
                else if (i == 2)
                {
                    tackica = Instantiate(BelaTackaPrefab, new Vector3(tackica1x, tackica1y + ((indekslinija - 1) * razlikavelikay), 0.000f), Quaternion.identity);
                }
                else if (i == 3)
                {
                    tackica = Instantiate(BelaTackaPrefab, new Vector3(tackica1x + razlikamalax, (tackica1y + ((indekslinija - 1) * razlikavelikay)), 0.000f), Quaternion.identity);
                }
                tackica.transform.parent = ParentZaTackice.transform;
            }
               
           
            // Counters and slot flags are cleared for the next row. The row's pegs are not
            // destroyed and stay parented to their row.
            iznakipoz = 0;
            samoznak = 0;
            for (int i = 0; i < 4; i++)
            {
                postavljeno[i] = false;
            }
        }

    }
    
}
