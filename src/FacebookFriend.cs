/*
 * Holds one Facebook friend read from a JSON node and loads its profile picture. GetPicture first
 * checks the wrapper's picture cache. If the picture is not cached, it downloads picture_url and
 * saves the result back into that cache. Listeners on onPictureLoaded are told once picture has
 * been set by the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class FacebookFriend
{
	public string id;
	public string name;
	
	public string picture_url;
	public Texture2D picture;

	public bool isInvitableFriend;

	public delegate void delegatePictureLoaded();
	public event delegatePictureLoaded onPictureLoaded;

	public static FacebookFriend FromJson(JSONNode json)
	{
		FacebookFriend friend = new FacebookFriend();
		friend.id = json["id"];
		friend.name = json["name"];
		
		// Reads the nested picture.data.url path of the node.
		friend.picture_url = json["picture"]["data"]["url"];

		// Check for cached picture
		Texture2D tex = FacebookWrapper.instance.GetFBPictureFromCache(friend.id, 100, 100);
		if(tex != null)
			friend.picture = tex;

		return friend;
	}

	public IEnumerator GetPicture ()
	{
		// Queries the cache at 100x100, the same size FromJson uses, so a picture cached during
		// parsing is found here.
		Texture2D texture = FacebookWrapper.instance.GetFBPictureFromCache(id, 100, 100);
		if (texture != null)
		{
			picture = texture;
			if (onPictureLoaded != null)
			{
				onPictureLoaded();
			}
			yield break;
		}

		WWW www = new WWW (picture_url);
		yield return www;
		if (!string.IsNullOrEmpty (www.error))
		{
			Debug.LogError ("Could not fetch picture for: " + id);
			yield break;
		}

		FacebookWrapper.instance.SaveFBPictureToCache(id, www.texture);
		
		picture = www.texture;
		// The event fires only when the download produced a texture. After a WWW error the method
		// returns before this point and the event never fires.
		if (picture != null && onPictureLoaded != null)
		{
			onPictureLoaded ();
		}
	}
}
