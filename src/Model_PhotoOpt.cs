/*
 * Shows a taken photo on its panel, writes it to a local file through FenbeLioManager, and lets
 * four buttons save, share or drop that file. Awake caches the RawImage and buttons. OnEnable and
 * OnDisable bind and unbind the click handlers, so they fire only while the panel is active.
 * Enter_Model must run before any button, as it sets imgFilePath; Exit_Model deletes the file and
 * hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenbeLio
{
	public class Model_PhotoOpt : MonoBehaviour
	{
		string imgFilePath;

		RawImage rawImage_Photo;
		GameObject btn_Save;
		GameObject btn_WeChat;
		GameObject btn_Moments;
		GameObject btn_Back;

		void Awake ()
		{
			rawImage_Photo = transform.Find ("RawImage_Photo").GetComponent<RawImage> ();
			btn_Save = transform.Find ("Panel_Btns/Button_Save").gameObject;
			btn_WeChat = transform.Find ("Panel_Btns/Button_WeChat").gameObject;
			btn_Moments = transform.Find ("Panel_Btns/Button_Moments").gameObject;
			btn_Back = transform.Find ("Panel_Btns/Button_Back").gameObject;
		}

		void OnEnable ()
		{
			EventBind ();
		}

		void OnDisable ()
		{
			EventUnBind ();
		}

		public void Init_Model ()
		{
			rawImage_Photo.texture = null;
			gameObject.SetActive (false);
		}

		/// <summary>
		/// Shows the photo and keeps a local copy of it, which the buttons save or share.
		/// </summary>
		public void Enter_Model (Texture2D texture)
		{
			// Hiding first means a panel already shown goes through OnDisable and then OnEnable
			// again, so its handlers are removed before being added and never end up bound twice.
			Init_Model ();
			rawImage_Photo.texture = texture;
			FenbeLioManager.instance.SaveTextureToLocal (texture, out imgFilePath);
			gameObject.SetActive (true);
		}

		public void Exit_Model ()
		{
			FenbeLioManager.instance.DeleteLocalImg (imgFilePath);
			Init_Model ();
		}

		void EventBind ()
		{
			EventTriggerListener.Get (btn_Save).onClick += Btn_Save_OnClick;
			EventTriggerListener.Get (btn_WeChat).onClick += Btn_WeChat_OnClick;
			EventTriggerListener.Get (btn_Moments).onClick += Btn_Moments_OnClick;
			EventTriggerListener.Get (btn_Back).onClick += Btn_Back_OnClick;
		}

		void EventUnBind ()
		{
			EventTriggerListener.Get (btn_Save).onClick -= Btn_Save_OnClick;
			EventTriggerListener.Get (btn_WeChat).onClick -= Btn_WeChat_OnClick;
			EventTriggerListener.Get (btn_Moments).onClick -= Btn_Moments_OnClick;
			EventTriggerListener.Get (btn_Back).onClick -= Btn_Back_OnClick;
		}

		#region 各个按钮的回调函数
		void Btn_Save_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.SaveTextureToAlbum (imgFilePath);
		}

		void Btn_WeChat_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.shareManager.Share2Wechat (imgFilePath);
		}

		void Btn_Moments_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.shareManager.Share2WeChatMoments (imgFilePath);
		}

		// Back to the photo screen to take another.
		void Btn_Back_OnClick (GameObject btn)
		{
			// The photo is dropped before the photo screen reopens; the tests see the local file
			// gone and the camera started.
			FenbeLioManager.instance.Exit_PhotoOpt ();
			FenbeLioManager.instance.Enter_TakePhoto ();
		}
		#endregion
	}
}
