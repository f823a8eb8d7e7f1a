// Stand-in for ShareSDK: there is no WeChat here. A share is answered at once through shareHandler:
// Fail where the image file is missing, else Success with what would have been sent. Nobody is signed in.
using System.Collections;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
	public enum PlatformType
	{
		QQ = 24,
		WeChat = 22,
		WeChatMoments = 23
	}

	public enum ContentType
	{
		Image = 2
	}

	public enum ResponseState
	{
		Success = 1,
		Fail = 2,
		Cancel = 3
	}

	public class ShareContent
	{
		internal Hashtable fields = new Hashtable ();

		public void SetImagePath (string imagePath) => fields ["imagePath"] = imagePath;

		public void SetContentType (ContentType type) => fields ["contentType"] = type.ToString ();

		public void SetShareType (ContentType type) => fields ["shareType"] = type.ToString ();
	}

	public class ShareSDK : MonoBehaviour
	{
		public delegate void EventHandler (int reqID, ResponseState state, PlatformType type, Hashtable data);

		public EventHandler authHandler, shareHandler, showUserHandler, getFriendsHandler, followFriendHandler;
		int reqID;

		public int ShareContent (PlatformType platform, ShareContent content)
		{
			string imagePath = (string) content.fields ["imagePath"];
			Hashtable result = new Hashtable (content.fields) { ["platform"] = platform.ToString () };
			ResponseState state = ResponseState.Success;
			if (!File.Exists (imagePath)) {
				state = ResponseState.Fail;
				result = new Hashtable { ["msg"] = "image file not found: " + imagePath, ["stack"] = "ShareSDK stand-in" };
			}
			Debug.Log ("ShareSDK: share to " + platform + " answered " + state);
			shareHandler (++reqID, state, platform, result);
			return reqID;
		}

		public Hashtable GetAuthInfo (PlatformType platform) => new Hashtable ();
	}

	public class MiniJSON
	{
		public static string jsonEncode (object json) => JsonSerializer.Serialize (json);
	}
}
