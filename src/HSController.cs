/*
 * Talks to a remote high-score service over HTTP through Unity's WWW class. Start computes a SHA-1
 * hex digest of a fixed string and discards it, then fetches the score list and only prints the
 * response. SubmitScore posts the stored high score under a given name as query parameters.
 */
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HSController : MonoBehaviour {

    public string addScoreURL = "http://scores.example/testigrice/addscore.php?";
    public string highscoreURL = "http://scores.example/testigrice/display.php";
  

    void Start()
    {
        GetSHA1HashString("opremdobro");
        StartCoroutine(GetScores());
    }
    public void SubmitScore(string name)
    {
        StartCoroutine(PostScores(name, PlayerPrefs.GetInt("high")));
    }
    IEnumerator PostScores(string name, int score)
    {
        // The name is URL-escaped so characters such as spaces or '&' cannot break the query
        // string.
        string post_url = addScoreURL + "name=" + WWW.EscapeURL(name) + "&score=" + score;
        // Post the URL to the site and create a download object to get the result.
        WWW hs_post = new WWW(post_url);
        yield return hs_post; // Wait until the download is done

        if (hs_post.error != null)
        {
            print("There was an error posting the high score: " + hs_post.error);
        }


    }

    IEnumerator GetScores()
    {

        WWW hs_get = new WWW(highscoreURL);
        yield return hs_get;
        if (hs_get.error != null)
        {
            print("There was an error getting the high score: " + hs_get.error + "    " + hs_get.url);
        }
        else
        {
            print("KONEKTOVAN" + hs_get.text);
        }
    }
    /// <summary>
    /// Returns the SHA-1 of the string's ASCII bytes as 40 lowercase hex characters; non-ASCII
    /// characters are encoded as '?' before hashing.
    /// </summary>
    public static string GetSHA1HashString(string unhashed)
    {
        Debug.Log("Generating SHA1 hash value");
        byte[] bytes = Encoding.ASCII.GetBytes(unhashed);
        SHA1 sha1 = SHA1.Create();
        byte[] hash = sha1.ComputeHash(bytes);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "x2" writes two digits per byte, so 0x0a becomes "0a" and every byte takes the same
            // width.
            sb.Append(hash[i].ToString("x2"));

        }
        Debug.Log("sha1 : " + sb.ToString());
        return sb.ToString();
    }


}
