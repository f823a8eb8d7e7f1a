/*
 * Bridges ShareSDK for sharing photos. Start takes the required ShareSDK component and assigns
 * five result callbacks. The two share methods send a local image file as image-only content to
 * WeChat or WeChat Moments, and the result arrives later through OnShareResultHandler. Every
 * handler only prints the outcome: JSON of the result on success, the "stack" and "msg" entries on
 * failure, or a cancel notice.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;

namespace FenbeLio
{
	[RequireComponent (typeof(ShareSDK))]
	public class ShareManager : MonoBehaviour
	{

		/// <summary>
		/// Assigned in Start, so the share methods throw if called before Start runs.
		/// </summary>
		ShareSDK ssdk;

		void Start ()
		{
			ssdk = gameObject.GetComponent<ShareSDK> ();
			ssdk.authHandler = OnAuthResultHandler;
			ssdk.shareHandler = OnShareResultHandler;
			ssdk.showUserHandler = OnGetUserInfoResultHandler;
			ssdk.getFriendsHandler = OnGetFriendsResultHandler;
			ssdk.followFriendHandler = OnFollowFriendResultHandler;
		}

		public void Share2Wechat (string strImgFilePath)
		{
			Debug.Log ("Share2Wechat:" + strImgFilePath);
			ShareContent content = new ShareContent ();
			// Both the content type and the share type are Image, so only the file at this path is
			// sent.
			content.SetImagePath (strImgFilePath);
			content.SetContentType (ContentType.Image);
			content.SetShareType (ContentType.Image);
			ssdk.ShareContent (PlatformType.WeChat, content);
		}

		public void Share2WeChatMoments (string strImgFilePath)
		{
			Debug.Log ("Share2WeChatMoments:" + strImgFilePath);
			ShareContent content = new ShareContent ();
			content.SetImagePath (strImgFilePath);
			content.SetContentType (ContentType.Image);
			content.SetShareType (ContentType.Image);
			ssdk.ShareContent (PlatformType.WeChatMoments, content);
		}

		void OnAuthResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
		{
			if (state == ResponseState.Success) {

				if (result.Count > 0) {
					print ("authorize success !" + "Platform :" + type + "result:" + MiniJSON.jsonEncode (result));
				} else {
					print ("authorize success !" + "Platform :" + type);
				}
			} else if (state == ResponseState.Fail) {
				// A missing key gives null from the Hashtable, which prints as empty text.
				print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			} else if (state == ResponseState.Cancel) {
				print ("cancel !");
			}
		}

		void OnGetUserInfoResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
		{
			if (state == ResponseState.Success) {
				print ("get user info result :");
				print (MiniJSON.jsonEncode (result));
				// Always prints the stored QQ auth info, whatever platform the result came from.
				print ("AuthInfo:" + MiniJSON.jsonEncode (ssdk.GetAuthInfo (PlatformType.QQ)));
				print ("Get userInfo success !" + "Platform :" + type);
			} else if (state == ResponseState.Fail) {
				print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			} else if (state == ResponseState.Cancel) {
				print ("cancel !");
			}
		}

		void OnShareResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
		{
			if (state == ResponseState.Success) {
				print ("share successfully - share result :");
				print (MiniJSON.jsonEncode (result));
			} else if (state == ResponseState.Fail) {
				print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			} else if (state == ResponseState.Cancel) {
				print ("cancel !");
			}
		}

		void OnGetFriendsResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
		{
			if (state == ResponseState.Success) {
				print ("get friend list result :");
				print (MiniJSON.jsonEncode (result));
			} else if (state == ResponseState.Fail) {
				print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			} else if (state == ResponseState.Cancel) {
				print ("cancel !");
			}
		}

		void OnFollowFriendResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
		{
			if (state == ResponseState.Success) {
				print ("Follow friend successfully !");
			} else if (state == ResponseState.Fail) {
				print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			} else if (state == ResponseState.Cancel) {
				print ("cancel !");
			}
		}
	}
}
