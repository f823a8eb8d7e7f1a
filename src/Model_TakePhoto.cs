/*
 * Runs the photo-taking screen: Enter_Model turns the AR on and shows the panel, and Exit_Model
 * turns it off and hides it. Four buttons focus the camera, toggle the watermark flag, take a
 * photo or go back, all through FenbeLioManager.instance. Handlers are bound in OnEnable and
 * unbound in OnDisable, so they act only while the panel is active.
 */
using UnityEngine;

namespace FenbeLio
{
	public class Model_TakePhoto : MonoBehaviour
	{
		GameObject btn_Focus;
		GameObject btn_WaterMark;
		GameObject btn_TakePhoto;
		GameObject btn_Back;

		void Awake ()
		{
			btn_Focus = transform.Find ("Button_Focus").gameObject;
			btn_WaterMark = transform.Find ("Panel_Btns/Button_WaterMark").gameObject;
			btn_TakePhoto = transform.Find ("Panel_Btns/Button_TakePhoto").gameObject;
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
			gameObject.SetActive (false);
		}

		/// <summary>
		/// Turns the AR on and reloads the chosen model's data set before the panel shows.
		/// </summary>
		public void Enter_Model ()
		{
			// Hides first, so a second Enter unbinds and rebinds the handlers rather than adding
			// them again.
			Init_Model ();
			FenbeLioManager.instance.TurnOn_Vuforia ();
			FenbeLioManager.instance.Play_Anim_SwitchModel ();
			gameObject.SetActive (true);
		}

		public void Exit_Model ()
		{
			FenbeLioManager.instance.TurnOff_Vuforia ();
			Init_Model ();
		}

		void EventBind ()
		{
			EventTriggerListener.Get (btn_Focus).onClick += Btn_Focus_OnClick;
			EventTriggerListener.Get (btn_WaterMark).onClick += Btn_WaterMark_OnClick;
			EventTriggerListener.Get (btn_TakePhoto).onClick += Btn_TakePhoto_OnClick;
			EventTriggerListener.Get (btn_Back).onClick += Btn_Back_OnClick;
		}

		void EventUnBind ()
		{
			EventTriggerListener.Get (btn_Focus).onClick -= Btn_Focus_OnClick;
			EventTriggerListener.Get (btn_WaterMark).onClick -= Btn_WaterMark_OnClick;
			EventTriggerListener.Get (btn_TakePhoto).onClick -= Btn_TakePhoto_OnClick;
			EventTriggerListener.Get (btn_Back).onClick -= Btn_Back_OnClick;
		}

		#region 各个按钮的回调函数
		void Btn_Focus_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.AutoFocus ();
		}

		void Btn_WaterMark_OnClick (GameObject btn)
		{
			// Each click flips the shared flag, so two clicks leave it as it was.
			FenbeLioManager.instance.BAddWaterMark = !FenbeLioManager.instance.BAddWaterMark;
		}

		void Btn_TakePhoto_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.TakePhoto ();
		}

		void Btn_Back_OnClick (GameObject btn)
		{
			// Vuforia is turned off before the model panel opens; the tests see the tracker and
			// camera stopped, then Panel_ModelChoose.
			FenbeLioManager.instance.Exit_TakePhoto ();
			FenbeLioManager.instance.Enter_ModelChoose (ModelChoose.ModelChoose);
		}
		#endregion
	}
}
