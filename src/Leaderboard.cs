/*
 * Exchanges leaderboard data as JSON over UnityWebRequest. Start ensures a persistent random
 * player ID and, when callAPI is set, fetches records and fills up to ten rows in scene objects
 * named "Score/n", "Name/n" and "Snack/n". SetAndGetName turns the player's progress into a snack
 * name, updates local bests, and posts one entry with a bearer header. A successful post sets
 * GameManager.hasSubmitted and hides the submit page texts, which GameManager.ExitSubmitScore
 * restores. Without callAPI, the instance only shows the running score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
//added for scene loading and deleting, using built in scene manager
using UnityEngine.SceneManagement;
using System;
using System.Text;
using Random = UnityEngine.Random;

[Serializable]
public class Leaderboard : MonoBehaviour
{
    private GameManager game;
    public Progress progress;
    public RewardCollectible rewardCollectible;

    /// <summary>
    /// apiURL is fetched by GET, apiPostURL receives the POST, and apiKey is sent as a bearer
    /// token.
    /// </summary>
    public string apiURL;
    public string apiPostURL;
    public string apiKey;
    /// <summary>
    /// Switches this instance between fetching the board at Start and showing the live score in
    /// Update.
    /// </summary>
    public bool callAPI;

    public Text successMessage;
    public Text scoreText;
    public InputField name; //this will be used when a user enters their name 
    private string userIdentifier;
    private PlayerInfo playerInfo;

    void Start()
    {
        // GetString returns "" for a missing key, so the ID is generated once and reused on later
        // launches.
        string ninjaBabyID = UnityEngine.PlayerPrefs.GetString("ninjaBabyID");
        if (ninjaBabyID == "" || ninjaBabyID == null)
        {
            //generate
            UnityEngine.PlayerPrefs.SetString("ninjaBabyID", randomHash());

        }
        game = GameManager.Instance;
        if (callAPI)
        {
        StartCoroutine(GetRequest(apiURL));
        }

    }

    public void RefreshData()
    {
        StartCoroutine(GetRequest(apiURL));
    }
    /// <summary>
    /// Rejects an empty name. Otherwise it posts the score once per run, and hasSubmitted blocks
    /// repeats until the next countdown finishes.
    /// </summary>
    public void SetAndGetName()
    {
        if (name.text == "")
        {
            successMessage.text = "Please enter your name!";
            successMessage.color = new Color(250f, 0f, 0f);
            return;
        }
        //get data to send to airtable
        //finds progress sprite and loads in score
        string tr_snack = RewardCollectible.currentSprite.name;
        float currentLevel = rewardCollectible.currentCollectible - 1;//deincrement to get proper levelName
        List<Dictionary<string, object>> collectibleInfo = game.GetCollectibleLevels;
        int? currReq = collectibleInfo[0]["required"] as int?;
        int category = currReq.Value;
        // category builds running totals of "required": 4, 8, 16, 30, 50, 75, 125. The first total
        // not below the progress picks the snack. For example, currentCollectible 11 gives 10,
        // which passes 4 and 8 but not 16, so the snack is "Milk".
        for (var i = 0; i < collectibleInfo.Count; i++)
        {

            if (currentLevel > category)//if player is farther than
            {
                // Math.Min keeps the lookup at the last level once i reaches it.
                int? thisReq = collectibleInfo[Math.Min(i + 1, collectibleInfo.Count - 1)]["required"] as int?;
                category += thisReq.Value;

            }
            else
            {
                tr_snack = collectibleInfo[i]["name"] as string;
                break;
            }
        }
        //set local high score if greater than last high score
        if (!game.hasSubmitted)
        {
            // This local best is stored under its own key, separate from GameManager's
            // "HighScore".
            var tr_highscore = UnityEngine.PlayerPrefs.GetInt("LeaderboardScore");
            if (game.score > tr_highscore)
            {
                UnityEngine.PlayerPrefs.SetInt("LeaderboardScore", game.score);
            } 
            //set local recent snack collected
            if (UnityEngine.PlayerPrefs.GetString("LeaderboardSnack") != null)
            {
                if (tr_snack != UnityEngine.PlayerPrefs.GetString("LeaderboardSnack"))
                {
                    UnityEngine.PlayerPrefs.SetString("LeaderboardSnack", tr_snack);
                }
            }
            UnityEngine.PlayerPrefs.SetString("username", name.text);
            var tr_userid = UnityEngine.PlayerPrefs.GetString("ninjaBabyID");
            // Creates the ID the same way Start does if it is missing.
            if (tr_userid == "" || tr_userid == null)
            {
                //generate
                UnityEngine.PlayerPrefs.SetString("ninjaBabyID", randomHash());
                tr_userid = UnityEngine.PlayerPrefs.GetString("ninjaBabyID");
            }
            //convert local variables to Serializable class
            SendableFields sendableFields = new SendableFields();
            SendableField sendableField = new SendableField();
            sendableField.Name = name.text;
            sendableField.Score = game.score;
            sendableField.UserID = tr_userid;
            sendableField.Snack = tr_snack;
            //add useful data
            sendableField.Version = Application.version;
            sendableField.Build = Application.buildGUID;
            sendableField.Platform = Application.platform.ToString();
            // Joins two booleans, giving text such as "True False".
            sendableField.Genuine = (Application.genuine.ToString() + " " + Application.genuineCheckAvailable.ToString()).ToString();
            sendableFields.fields = sendableField;
            string jsonString = JsonUtility.ToJson(sendableFields);

            StartCoroutine(PostCrt(jsonString));
        }

    }

    /// <summary>
    /// Builds 25 characters, each drawn from 36 lowercase letters and digits. The int overload of
    /// Random.Range excludes its upper bound, so indices 0–35 are all reachable.
    /// </summary>
    private string randomHash()
    {
        string input = "abcdefghijklmnopqrstuvwxyz0123456789";
        int stringLength = 25;
        string result = "";
        for (var i = 0; i < stringLength; i++)
        {
            result += input[Random.Range(0, input.Length)];
        }

        return result;
    }


    IEnumerator GetRequest(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // The last path segment is used only as a log prefix; for example, "a/b/c" gives "c".
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            // Transport failures and HTTP error responses take this branch; only an answer is
            // parsed.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
            }
            else
            {
                // The response must match PlayerInfo: a "records" array whose items hold an id and
                // "fields" with Score, Name and Snack.
                playerInfo = JsonUtility.FromJson<PlayerInfo>(webRequest.downloadHandler.text);

                RenderData();
            }
        }
    }

    /// <summary>
    /// With callAPI off, this instance acts as an in-game score label and refreshes every frame.
    /// </summary>
    void Update()
    {
        if (!callAPI)//callAPI is true only in leaderboard
        {
            scoreText.text = "Score: " + game.score;
        }
    }

    [System.Serializable]
    public class PlayerInfo //represents class player data 
    {
        public List<Record> records; //holds all our fields objects 
        public int status;
    }

    [System.Serializable]
    public class Record
    {
        public string id;
        public Field fields;
    }

    [System.Serializable]
    public class Field
    {
        public string id;
        public int Score;
        public string Name;
        public string Snack;
    }

    [System.Serializable]
    public class SendableFields
    {
        public SendableField fields;
    }
    [System.Serializable]
    public class SendableField
    {
        public int Score;
        public string Name;
        public string UserID;
        public string Snack;
        //added more useful filter
        public string Version;
        public string Build;
        public string Platform;
        public string Genuine;
    }

    /// <summary>
    /// Fills ranks 1–10 in the order received. Records lacking fields or a Name are skipped, so
    /// those rows keep their earlier contents. Each row object must be active for GameObject.Find
    /// to locate it.
    /// </summary>
    private void RenderData()
    {

        List<Record> recordList = playerInfo.records;

        for (var i = 0; i < 10 && i < recordList.Count; i++)
        {
            if (recordList[i].fields != null)
            {
                if (recordList[i].fields.Name != null)
                {

                    int rank = i + 1;

                    //Score for this level

                    Text NinjaBabyScore = GameObject.Find("Score/" + rank).GetComponent<Text>();
                    NinjaBabyScore.enabled = true;
                    NinjaBabyScore.text = recordList[i].fields.Score.ToString();

                    //Name for this level

                    Text NinjaBabyName = GameObject.Find("Name/" + rank).GetComponent<Text>();
                    NinjaBabyName.enabled = true;
                    NinjaBabyName.text = recordList[i].fields.Name;

                    //Snack for this level

                    if (recordList[i].fields.Snack != null)
                    {
                        Image NinjaBabySnack = GameObject.Find("Snack/" + rank).GetComponent<Image>();
                        NinjaBabySnack.enabled = true;
                        // Looks up the snack's sprite by its saved name and shows it at full
                        // alpha.
                        NinjaBabySnack.sprite = progress.GetSprite(recordList[i].fields.Snack);
                        NinjaBabySnack.color = new Color(1, 1, 1, 1);
                    }
                }

            }
        }
    }

    IEnumerator PostCrt(string jsonString)
    {
        using UnityWebRequest uwr = new UnityWebRequest(apiPostURL, "POST");
        // The JSON is sent as a raw UTF-8 body, with the header below declaring it as JSON.
        byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(jsonString);
        uwr.uploadHandler = new UploadHandlerRaw(jsonToSend);
        uwr.downloadHandler = new DownloadHandlerBuffer();
        uwr.SetRequestHeader("Content-Type", "application/json");
        uwr.SetRequestHeader("Authorization", "Bearer " + apiKey);

        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log("Error While Sending: " + uwr.error);
            successMessage.text = "Whoops! An error, try again!";
            successMessage.color = new Color(250, 0, 0);
        }
        else
        {
            Debug.Log("Received: " + uwr.downloadHandler.text);
            successMessage.text = "Hell yeah! All set.";
            successMessage.color = new Color(1, 1, 1);
            //success do something
            game.hasSubmitted = true;
            GameObject.Find("SubmitScorePage/ScoreText").GetComponent<Text>().enabled = false;
            GameObject.Find("SubmitScorePage/Name Input/Text").GetComponent<Text>().enabled = false;
            GameObject.Find("SubmitScorePage/Submit Button/Text").GetComponent<Text>().enabled = false;
        }

    }
}
