/*
 * Post2 puts a fresh instance on a new GameObject, fills the request fields it inherits from
 * RSPostServer and starts Post2CR. Post2CR sends form2 to url and sets state to posting, then to
 * failed or idle. On failure FailAction2 runs if set; on success the trimmed response is parsed as
 * JSON and handed to SuccessAction2. In both cases the request is disposed and the carrier object
 * destroyed, so each call is one-shot.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;

// Posts a plain WWWForm (no checksum), such as a level upload with its screen shot.
public class RSPostServerWithoutChksum : RSPostServer
{
	public static void Post2(string url, WWWForm form, Action<JSONNode, WWW, WWWForm> SuccessAction, bool showNetworkAlert)
	{
		GameObject newPostObject = new GameObject("Post2");
		RSPostServerWithoutChksum newPost = newPostObject.AddComponent<RSPostServerWithoutChksum>();

		newPost.url = url;
		newPost.form2 = form;
		newPost.SuccessAction2 = SuccessAction;
		newPost.showNetworkAlert = showNetworkAlert;
		newPost.StartCoroutine(newPost.Post2CR());
	}

	IEnumerator Post2CR()
	{
		Debug.Log("RSPostServerWithoutChksum->Post2: " + url);
		WWW www = new WWW(url, form2);
		state = State.posting;

		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log("RSPostServerWithoutChksum->Post2: " + url + " failed with error:" + www.error);
			state = State.failed;
			if (FailAction2 != null) {
				FailAction2(www, form2);
			}
		} else {
			Debug.Log("RSPostServerWithoutChksum->Result from " + www.url + ": " + www.text.Trim());
			state = State.idle;
			if (SuccessAction2 != null) {
				// The callback receives www before the Dispose below, so anything it needs from
				// the request must be read during the call.
				SuccessAction2(JSON.Parse(www.text.Trim()), www, form2);
			}
		}
		www.Dispose();
		Destroy(gameObject);
	}
}
