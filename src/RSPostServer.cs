/*
 * Sends form posts to a server and reports each reply through callbacks. Each post gets its own
 * new GameObject, which runs a coroutine. A post with network alerts on runs at once only when the
 * shared static queue is empty; otherwise it waits in the queue. A failed alerting post puts
 * itself in the queue and stays alive there. When any post finishes without such a failure, it
 * leaves the queue, calls CheckResumePosting to start the head entry, and destroys its GameObject.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;


public class RSPostServer : MonoBehaviour
{
public static string secret = "YOUR_SECRET_HERE";

public enum State
{
idle,
posting,
failed
};

public State state;

public string url;
public WWWFormWithChecksum form;
public WWWForm form2;

public Action<JSONNode, WWW, WWWFormWithChecksum> SuccessAction;
public Action<WWW, WWWFormWithChecksum> FailAction;
public bool showNetworkAlert;

public Action<JSONNode, WWW, WWWForm> SuccessAction2;
public Action<WWW, WWWForm> FailAction2;

/// <summary>
/// Shared by all posts; holds alerting posts that failed or are waiting behind a failure, with the
/// head tried next.
/// </summary>
public static List<RSPostServer> queue = new List<RSPostServer>();

public static void Post(string url, WWWFormWithChecksum form, bool showNetworkAlert = true)
{
GameObject newPostObject = new GameObject("Post");
RSPostServer newPost = newPostObject.AddComponent<RSPostServer>();

newPost.url = url;
newPost.form = form;
newPost.showNetworkAlert = showNetworkAlert;

AddPost(newPost);
}

public static void Post(string url, WWWFormWithChecksum form, Action<JSONNode, WWW, WWWFormWithChecksum> SuccessAction, Action<WWW, WWWFormWithChecksum> FailAction = null, bool showNetworkAlert = false)
{
GameObject newPostObject = new GameObject("Post");
RSPostServer newPost = newPostObject.AddComponent<RSPostServer>();

newPost.url = url;
newPost.form = form;
newPost.SuccessAction = SuccessAction;
newPost.FailAction = FailAction;
newPost.showNetworkAlert = showNetworkAlert;

AddPost(newPost);
}

public static void AddPost(RSPostServer post)
{
// A post without alerts never waits, even while earlier failures are queued.
if (RSPostServer.queue.Count == 0 || !post.showNetworkAlert)
{
post.Post();
}
else
{
RSPostServer.queue.Add(post);
}
}

public static void CheckResumePosting()
{
// Skips a head that is already posting, so one request is not started twice.
if (RSPostServer.queue.Count > 0 && RSPostServer.queue[0].state != State.posting)
{
RSPostServer.queue[0].Post();
}
else if (RSPostServer.queue.Count == 0)
{
}
}

public void Post()
{
StartCoroutine(PostCR());
}

IEnumerator PostCR()
{
if (!Application.isEditor)
{
}
Debug.Log("<color=#000055>RSPOSTServer->Post: " + url + (form != null ? form.GetDebugURL() : "") + "</color>\n\n");
// Without a form, only the URL is requested.
WWW www = (form == null) ? new WWW(url) : new WWW(url, form.GetData(), form.GetHeaders());
state = State.posting;

yield return www;

// Only alerting posts are kept for retry; a failure without alerts goes to OnPostResult, which
// calls FailAction.
if (!string.IsNullOrEmpty(www.error) && showNetworkAlert)
{
Debug.Log("<color=#770000>RSPOSTServer->Post: " + url + (form != null ? form.GetDebugURL() : "") + "</color>\nFailed with error:" + www.error);
state = State.failed;
if (!RSPostServer.queue.Contains(this))
{
RSPostServer.queue.Add(this);
}
// The GameObject is not destroyed here, so the queued entry can post again later.
yield return new WaitForSeconds(1f);
www.Dispose();
}
else
{
OnPostResult(www, form, SuccessAction, FailAction);
www.Dispose();
// Loops so that every copy is removed, since AddPost can add the same post again.
while (RSPostServer.queue.Contains(this))
{
RSPostServer.queue.Remove(this);
}
RSPostServer.CheckResumePosting();

Destroy(gameObject);
}
}

/// <summary>
/// A non-empty error counts as failure and goes only to FailAction; otherwise the trimmed body is
/// parsed as JSON and passed to SuccessAction.
/// </summary>
public void OnPostResult(WWW www, WWWFormWithChecksum form, Action<JSONNode, WWW, WWWFormWithChecksum> SuccessAction, Action<WWW, WWWFormWithChecksum> FailAction)
{
if (!string.IsNullOrEmpty(www.error))
{
if (!Application.isEditor)
{
}
Debug.Log("<color=#550000>RSPOSTServer->Result from " + www.url + "</color>: " + www.error.Trim() + "\n\n");
if (FailAction != null)
{
FailAction(www, form);
}
}
else
{
if (!Application.isEditor)
{
}
Debug.Log("<color=#005500>RSPOSTServer->Result from " + www.url + (form != null ? form.GetDebugURL() : "") + "</color>: \n\n" + www.text.Trim() + "\n");
JSONNode jsonOut = JSON.Parse(www.text.Trim());
if (SuccessAction != null)
{
SuccessAction(jsonOut, www, form);
}
}
}
}
