/*
 * Shows a five-star rating for one level. Setup stores the level and asks the server for the
 * user's rating; tapping a star sets the rating, redraws the stars and records it in the local
 * database. The server request runs again whenever the app resumes from pause.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelRatingRequest : MonoBehaviour {
    public Button star1;
    public Button star2;
    public Button star3;
    public Button star4;
    public Button star5;
    public Sprite image0;
    public Sprite image1;

    [HideInInspector]
    public int rating = 1;
    int level_id;

	public void Setup (int level_id) {
        this.level_id = level_id;
        GetRating();
	}

    void OnApplicationPause(bool pauseStatus)
    {
        // Only resuming triggers a new request; pausing does nothing.
        if(pauseStatus == false)
        {
            GetRating();
        }
    }

    void GetRating()
    {
        WWWFormWithChecksum postForm = new WWWFormWithChecksum();
        postForm.AddField("user_id", DigIt.GameManager.instance.localDB.user_id);
        postForm.AddField("level_id", level_id);

        // The reply is handled by DidGetLevelRating.
        RSPostServer.Post(GameGlobals.server_url + "get_level_rating.php", postForm, DidGetLevelRating, null, false);
    }

    void DidGetLevelRating(SimpleJSON.JSONNode json, WWW www, WWWFormWithChecksum form)
    {
        int error = json["error"].AsInt;

        // Any nonzero error leaves the current rating and stars unchanged.
        if (error == 0)
        {
            rating = json["rating"].AsInt;
            UpdateStars();
        }
    }

    public void DidTapStarButton(int stars)
    {
        rating = stars;
        UpdateStars();
        // The stars update before the rating is recorded for this level.
        DigIt.GameManager.instance.localDB.SetLevelRating(level_id, rating);
    }

    public void DidTapFeedbackButton()
    {
        Debug.Log("did tap feedback button");
        string url = "http://feedback.example/admin/feedback/?user_id=" + DigIt.GameManager.instance.localDB.user_id + "&level_id=" + level_id;
        Debug.Log("open url:" + url);
        Application.OpenURL(url);
    }

    public void UpdateStars()
    {
        // A star is filled once the rating reaches its position, e.g. rating 3 fills stars one to
        // three and leaves four and five empty; rating 0 leaves all five empty.
        star1.image.sprite = (rating >= 1) ? image1 : image0;
        star2.image.sprite = (rating >= 2) ? image1 : image0;
        star3.image.sprite = (rating >= 3) ? image1 : image0;
        star4.image.sprite = (rating >= 4) ? image1 : image0;
        star5.image.sprite = (rating >= 5) ? image1 : image0;
    }
}
