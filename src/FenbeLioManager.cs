/*
 * Runs the app as a single scene-wide controller for three UI panels, the Vuforia object tracker
 * and the captured photos. Awake finds the panels, the watermark canvas and the camera settings by
 * scene path. It also registers a Vuforia start callback, which records the startup data set's
 * name and unloads it so LoadTracker can reactivate it later. TakePhoto hides the UI layer, reads
 * the finished frame into a texture, restores the layers, then moves from the photo panel to the
 * photo options panel with that texture. The remaining helpers blend textures, write PNGs to
 * persistent storage and copy them to the Android album folder.
 */
using UnityEngine;
using Vuforia;
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace FenbeLio
{
	[RequireComponent (typeof(ShareManager))]
	public class FenbeLioManager : MonoBehaviour
	{
		/// <summary>
		/// Found on the ARCamera object in Awake; only AutoFocus uses it, and it skips the call
		/// when this is null.
		/// </summary>
		CameraSettings camSettings;

		GameObject obj_UI;
		GameObject uiWaterMark;
		Camera uiCamera;
		/// <summary>
		/// Looked up by the scene path "UI/UICamera" on first read and cached after that; the
		/// setter can replace the cached camera.
		/// </summary>
		public Camera UICamera {
			get {
				if (uiCamera != null) {
					return uiCamera;
				} else {
					return uiCamera = (GameObject.Find ("UI/UICamera")).GetComponent<Camera> ();
				}
			}
			set {
				uiCamera = value;
			}
		}

		/// <summary>
		/// Each capture assigns a new texture here, so this holds only the latest screenshot.
		/// </summary>
		Texture2D text2DPhoto;
		/// <summary>
		/// When true, Anim_TakePhoto turns on the WaterMark layer for the captured frame.
		/// </summary>
		bool bAddWaterMark;
		public bool BAddWaterMark {
			get {
				return bAddWaterMark;
			}
			set {
				bAddWaterMark = value;
			}
		}

		string path_Windows_Photo = "C://Photos";
		string path_Android_Photo = "/storage/emulated/0/DCIM/Photos";

		/// <summary>
		/// LoadTracker matches this against data set paths; FirstUnloadTracker overwrites it at
		/// Vuforia start.
		/// </summary>
		[SerializeField]
		string dataBaseName;

		Model_Choose model_Choose;
		Model_TakePhoto model_TakePhoto;
		Model_PhotoOpt model_PhotoOpt;

		/// <summary>
		/// Set in Awake; the panel classes call the manager through this field.
		/// </summary>
		public static FenbeLioManager instance;
		[HideInInspector]
		public ShareManager shareManager;
		/// <summary>
		/// Guards TurnOn_Vuforia and TurnOff_Vuforia so each acts only when the state actually
		/// changes.
		/// </summary>
		[HideInInspector]
		public bool bAROnOff;
		[HideInInspector]
		public bool bARTrackFound;

		/// <summary>
		/// Set to 0 or 1 by the two model buttons in Model_Choose.
		/// </summary>
		public int modelID;
		public int assetBundlesDownloaded;

		void Awake ()
		{
			// A duplicate disables itself and returns before any lookup, so the first instance
			// stays the active one.
			if (instance != null) {
				Debug.LogError ("More than one FenbeLioManager instance was found in your scene. ");
				enabled = false;
				return;
			}
			instance = this;
			// Every path below must exist in the scene; if one is missing, the chained .gameObject
			// or GetComponent call throws a NullReferenceException.
			obj_UI = GameObject.Find ("UI");
			uiWaterMark = obj_UI.transform.Find ("Canvas_WaterMark").gameObject;
			shareManager = gameObject.GetComponent<ShareManager> ();
			camSettings = GameObject.Find ("ARCamera").GetComponent<CameraSettings> ();
			model_Choose = (obj_UI.transform.Find ("Canvas/Panel_Choose")).GetComponent<Model_Choose> ();
			model_TakePhoto = (obj_UI.transform.Find ("Canvas/Panel_TakePhoto")).GetComponent<Model_TakePhoto> ();
			model_PhotoOpt = (obj_UI.transform.Find ("Canvas/Panel_PhotoOpt")).GetComponent<Model_PhotoOpt> ();

			VuforiaARController.Instance.RegisterVuforiaStartedCallback (FirstUnloadTracker);
		}

		void Start ()
		{
			// Init_Game hides everything first, then Enter_Game opens the name input, so only that
			// subpanel ends up visible.
			Init_Game ();
			Enter_Game ();

		}

		void OnDestroy ()
		{
			Exit_Game ();
		}

		void Update ()
		{
			if (Input.GetKeyDown(KeyCode.G)) {
				LoadTracker ();
			}			
			// Re-read every frame, with 0 when the key is unset.
			assetBundlesDownloaded = PlayerPrefs.GetInt ("ASSETBUNDLES_DOWNLOADED", 0);
		}

		#region GameManager
		void Init_Game ()
		{
			uiWaterMark.SetActive (false);
			model_Choose.Init_Model ();
			model_TakePhoto.Init_Model ();
			model_PhotoOpt.Init_Model ();
		}

		public void Enter_Game ()
		{
			Enter_ModelChoose (ModelChoose.InputName);

		}

		public void Exit_Game ()
		{
		}

		public void Enter_ModelChoose (ModelChoose model = ModelChoose.InputName)
		{
			model_Choose.Enter_Model (model);
		}

		public void Exit_ModelChoose ()
		{
			model_Choose.Exit_Model ();
		}

		public void Enter_TakePhoto ()
		{
			// The watermark canvas is shown only while the take-photo panel is open.
			uiWaterMark.SetActive (true);
			model_TakePhoto.Enter_Model ();
		}

		public void Exit_TakePhoto ()
		{
			uiWaterMark.SetActive (false);
			model_TakePhoto.Exit_Model ();
		}

		public void Enter_PhotoOpt (Texture2D texture)
		{
			model_PhotoOpt.Enter_Model (texture);
		}

		public void Exit_PhotoOpt ()
		{
			model_PhotoOpt.Exit_Model ();
		}
		#endregion

		#region Vuforia Function

		//Vuforia开启
		public void TurnOn_Vuforia ()
		{
			Debug.Log ("TurnOn_Vuforia");			
            // The flag is set after either branch, so a missing tracker still counts as on.
            if (bAROnOff)        
                return;

            ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker> ();
			if (objectTracker != null) {
				CameraDevice.Instance.Init (CameraDevice.CameraDirection.CAMERA_DEFAULT);
				CameraDevice.Instance.Start ();
				objectTracker.Start ();
			} else {
				Debug.Log ("objectTracker对象为空！");
			}
			bAROnOff = true;
		}

		//Vuforia关闭
		public void TurnOff_Vuforia ()
		{
			Debug.Log ("TurnOff_Vuforia");
			if (!bAROnOff)
				return;

			ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker> ();
			if (objectTracker != null) {
				objectTracker.Stop ();
				CameraDevice.Instance.Stop ();
				CameraDevice.Instance.Deinit ();
			} else {
				Debug.Log ("objectTracker对象为空！");
			}
			bAROnOff = false;
		}
		 
		public void LoadTracker ()
		{
			Debug.Log ("Load_Tracker");
			// If no ObjectTracker exists, this is null and the next line throws.
			ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker> ();
			IEnumerable<DataSet> dataSets = objectTracker.GetDataSets ();
			// Copied into a list first, so the loop does not iterate the same collection it is
			// deactivating from.
			var actDataSetsList = objectTracker.GetActiveDataSets ().ToList ();
			foreach (DataSet item in actDataSetsList) {
				objectTracker.DeactivateDataSet (item);
			}
			// The tracker stays stopped while data sets are switched and restarts only after
			// activation.
			objectTracker.Stop ();
			foreach (DataSet dataset in dataSets) {
				// Substring match on the path, so every loaded data set whose path contains the
				// name is activated; none while no name is recorded.
				if (!string.IsNullOrEmpty (dataBaseName) && dataset.Path.Contains (dataBaseName)) {
					objectTracker.ActivateDataSet (dataset);
				}
			}
			objectTracker.Start ();
		}

		/// <summary>
		/// Leaves the tracker stopped with no active data set, until LoadTracker runs.
		/// </summary>
		public void UnLoadTracker ()
		{
			Debug.Log ("Unload_Tracker");
			ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker> ();
			var actDataSetsList = objectTracker.GetActiveDataSets ().ToList ();

			foreach (DataSet item in actDataSetsList) {
				// Logs each deactivated data set's path with an "@" prefix.
				Debug.Log("@" + item.Path);
                objectTracker.DeactivateDataSet (item);
			}
			objectTracker.Stop ();
		}
		#endregion

		#region Photo Func
		//自动对焦
		public void AutoFocus ()
		{
			if (camSettings != null) {
				camSettings.TriggerAutofocusEvent ();
			}
		}

		//拍摄照片
		public void TakePhoto ()
		{
			StartCoroutine (Anim_TakePhoto ());
		}

		IEnumerator Anim_TakePhoto ()
		{
			// Clears the UI layer's bit; for example, with UI on layer 5 this removes bit value
			// 32.
			UICamera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));
			if (BAddWaterMark) {
				//Add-WaterMark
				UICamera.cullingMask |= (1 << LayerMask.NameToLayer("WaterMark"));
			}
			// Waits until rendering has finished, so ReadPixels copies a complete frame drawn with
			// the changed mask.
			yield return new WaitForEndOfFrame ();
			// Full-screen RGB24 with no mipmaps, so alpha is dropped.
			text2DPhoto = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
			text2DPhoto.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			text2DPhoto.Apply ();
			// Always restores UI and removes WaterMark, whatever their state was before the
			// capture.
			UICamera.cullingMask |= (1 << LayerMask.NameToLayer("UI"));
			UICamera.cullingMask &= ~(1 << LayerMask.NameToLayer("WaterMark"));

			instance.Exit_TakePhoto ();
			instance.Enter_PhotoOpt (text2DPhoto);
		}

		public void Play_Anim_SwitchModel ()
		{
			StartCoroutine (Anim_SwitchModel ());
		}

		IEnumerator Anim_SwitchModel ()
		{
			// The one-frame pause separates the unload from the reload.
			UnLoadTracker ();
			yield return null;
			LoadTracker ();
		}

		//第一次初始化需要关闭AR
		void FirstTurnOffAR ()
		{
			// Forcing the flag true makes TurnOff_Vuforia skip its early return and actually stop
			// the camera.
			bAROnOff = true;
			TurnOff_Vuforia ();
			VuforiaARController.Instance.UnregisterVuforiaStartedCallback (FirstTurnOffAR);			
		}

		void FirstUnloadTracker ()
		{
			// Marks AR as on after Vuforia starts, so a later TurnOff_Vuforia goes ahead.
			bAROnOff = true;
			// Records the startup data set's name before deactivating it, so LoadTracker can find
			// it again. This replaces the serialized value.
			dataBaseName = GetActiveDatasetName();
			UnLoadTracker ();
			VuforiaARController.Instance.UnregisterVuforiaStartedCallback (FirstUnloadTracker);			
		} 			 

		/// <summary>
		/// Centers the foreground on the background and blends using the foreground's alpha, giving
		/// fg·a + bg·(1−a). For example, with a 1000×800 background and a 200×100 foreground, the
		/// offset is (400,350). Both textures must be readable.
		/// </summary>
		public Texture2D MergePictures (Texture2D backgroundTex, Texture2D ForegroundTex)
		{
			Texture2D newTexture = new Texture2D (backgroundTex.width, backgroundTex.height, TextureFormat.ARGB32, false);
			newTexture.SetPixels (backgroundTex.GetPixels ());
			// The offset is computed with integer division before conversion to float, so odd size
			// differences round down.
			Vector2 Offset = new Vector2 ((newTexture.width - ForegroundTex.width) / 2, (newTexture.height - ForegroundTex.height) / 2);
			for (int y = 0; y < ForegroundTex.height; y++) {
				for (int x = 0; x < ForegroundTex.width; x++) {
					Color color1 = ForegroundTex.GetPixel (x , y) * ForegroundTex.GetPixel (x, y).a;
					// Overwrites the alpha that the multiply above scaled, so the output alpha is
					// a + bgAlpha·(1−a).
					color1.a = ForegroundTex.GetPixel (x, y).a;
					Color color2 = newTexture.GetPixel ((int)(x + Offset.x), (int)(y + Offset.y)) * (1 - color1.a);
					newTexture.SetPixel ((int)(x + Offset.x), (int)(y + Offset.y), color1 + color2);
				}
			}
			newTexture.Apply ();
			return newTexture;
		}

		public void SaveTextureToLocal (Texture2D texture4Save, out string ImgFilePath)
		{			
			string path = Application.persistentDataPath;
			byte[] bytes = texture4Save.EncodeToPNG ();
			// The name holds only month, day, hour, minute and second; two saves within one second
			// share a name, and WriteAllBytes overwrites the earlier file.
			string fileName = path + "/Photo_" + System.DateTime.Now.ToString ("MMddHHmmss") + ".png";

			ImgFilePath = fileName;
			File.WriteAllBytes (fileName, bytes);

			Debug.Log ("保存图片到本地：" + fileName);
		}

		public void DeleteLocalImg (string ImgFilePath)
		{
			Debug.Log ("删除本地图片：" + ImgFilePath);
			// A missing file is ignored.
			if (File.Exists (ImgFilePath)) {
				File.Delete (ImgFilePath);
			}
		}

		//保存到系统相册
		public void SaveTextureToAlbum (string imgFilePath)
		{
			//本地图片
			if (imgFilePath == null || imgFilePath == string.Empty) {
				return;
			}
			// The file name is the last '/' segment; RemoveEmptyEntries ignores a trailing slash.
			string[] pngName = imgFilePath.Split (new string[]{ "/" }, StringSplitOptions.RemoveEmptyEntries);
			string name = pngName [pngName.Length - 1];
            //Android
			if (!Directory.Exists (path_Android_Photo)) {
				Directory.CreateDirectory (path_Android_Photo);
			}
			string file_Android_Photo = path_Android_Photo + "/" + name;

			// An existing album file stops the method before the copy and the gallery
			// notification.
			if (File.Exists (file_Android_Photo)) {
				return;
			}
			File.Copy (imgFilePath, file_Android_Photo);

			Debug.Log ("移动本地图片到相册：" + file_Android_Photo);
			//移动后通知图库扫描
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaClass GalleryNotifyClass = new AndroidJavaClass ("com.tordezo.notify.PhotoNotify");
			GalleryNotifyClass.CallStatic ("notifyPhotoCreated", currentActivity, file_Android_Photo);

		}
		#endregion
		/// <summary>
		/// Returns the first active data set's file name without its ".xml" ending, for example
		/// "Sets/Cards.xml" gives "Cards", or an empty string when none is active.
		/// </summary>
		public string GetActiveDatasetName ()
		{
			ObjectTracker objTracker = TrackerManager.Instance.GetTracker<ObjectTracker> ();
			List<DataSet> actDataSets = objTracker.GetActiveDataSets ().ToList ();
			if (actDataSets.Count > 0) {
				string path =actDataSets.ElementAt (0).Path;
				string name = path.Substring (path.LastIndexOf ("/") + 1);
				return name.EndsWith (".xml") ? name.Remove (name.Length - 4) : name;
			} else {
				return string.Empty;
			}
		}
	}
} 
