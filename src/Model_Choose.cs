/*
 * Drives the choose panel: a name-entry step, then a choice between two models. Enter_Model resets
 * both subpanels and shows the requested one. Confirming the name stores it and switches to the
 * model choice. Each model button records a model ID on FenbeLioManager and moves to the photo
 * panel. Exit_Model passes the name and today's date to ModelManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace FenbeLio
{
	public class Model_Choose : MonoBehaviour
	{
		/// <summary>
		/// Stored as the name when the input field is empty.
		/// </summary>
		string txt_Name_Default = "示例团队";
		[SerializeField]
		string txt_Name = string.Empty;

		ModelChoose modelChoose;

		/*---输入姓名---*/
		GameObject panel_InputName;
		GameObject btn_InputName_Sure;
		GameObject txt_InputName;

		/*---模型选择---*/
		GameObject panel_ModelChoose;
		GameObject btn_ModelChoose_1;
		GameObject btn_ModelChoose_2;


		void Awake ()
		{
			panel_InputName = transform.Find ("Panel_InputName").gameObject;
			panel_ModelChoose = transform.Find ("Panel_ModelChoose").gameObject;

			btn_InputName_Sure = transform.Find ("Panel_InputName/Panel/Panel_Body/Panel_InputName/Button_Sure").gameObject;
			txt_InputName = transform.Find ("Panel_InputName/Panel/Panel_Body/Panel_InputName/InputField").gameObject;

			btn_ModelChoose_1 = transform.Find ("Panel_ModelChoose/Panel_Btns/Button_1").gameObject;
			btn_ModelChoose_2 = transform.Find ("Panel_ModelChoose/Panel_Btns/Button_2").gameObject;
		}

		/// <summary>
		/// Handlers are attached only while the panel is active: Init_Model's deactivation unbinds
		/// them, and activation rebinds them.
		/// </summary>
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
			InitAllMode ();
			gameObject.SetActive (false);
		}

		public void Enter_Model (ModelChoose model = ModelChoose.InputName)
		{
			// Resetting first means only the requested subpanel shows; an unknown value leaves the
			// panel active with both subpanels hidden.
			Init_Model ();

			switch (model) {
			case ModelChoose.ModelChoose:
				{
					panel_ModelChoose.SetActive (true);
					break;
				}
			case ModelChoose.InputName:
				{
					panel_InputName.SetActive (true);
					break;
				}
			default:
				break;
			}
			gameObject.SetActive (true);
		}

		public void Exit_Model ()
		{
			// If no name was confirmed, the serialized value is used, which is empty by default.
			ModelManager.instance.SetNameForDiploma (txt_Name);
			ModelManager.instance.SetDateForDiploma (GetDateString ());
			Init_Model ();
		}

		void EventBind ()
		{
			EventTriggerListener.Get (btn_InputName_Sure).onClick += Btn_InputName_Sure_OnClick;

			EventTriggerListener.Get (btn_ModelChoose_1).onClick += Btn_ModelChoose_1_OnClick;
			EventTriggerListener.Get (btn_ModelChoose_2).onClick += Btn_ModelChoose_2_OnClick;
		}

		void EventUnBind ()
		{
			EventTriggerListener.Get (btn_InputName_Sure).onClick -= Btn_InputName_Sure_OnClick;

			EventTriggerListener.Get (btn_ModelChoose_1).onClick -= Btn_ModelChoose_1_OnClick;
			EventTriggerListener.Get (btn_ModelChoose_2).onClick -= Btn_ModelChoose_2_OnClick;
		}


		#region 各个按钮的回调函数
		//输入姓名-确定
		void Btn_InputName_Sure_OnClick (GameObject btn)
		{
			// Only an exactly empty string falls back to the default; whitespace is kept as the
			// name.
			if (txt_InputName.GetComponent<InputField> ().text == string.Empty) {
				txt_Name = txt_Name_Default;
			} else {
				txt_Name = txt_InputName.GetComponent<InputField> ().text;
			}
			Enter_Model (ModelChoose.ModelChoose);
		}

		//模型选择1
		void Btn_ModelChoose_1_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.modelID = 0;
			// Exiting first runs Exit_Model, which hands the name and date over before the photo
			// panel opens.
			FenbeLioManager.instance.Exit_ModelChoose ();
			FenbeLioManager.instance.Enter_TakePhoto ();
		}

		//模型选择2
		void Btn_ModelChoose_2_OnClick (GameObject btn)
		{
			FenbeLioManager.instance.modelID = 1;
			FenbeLioManager.instance.Exit_ModelChoose ();
			FenbeLioManager.instance.Enter_TakePhoto ();
		}
		#endregion

		void InitAllMode ()
		{
			txt_InputName.GetComponent<InputField> ().text = string.Empty;
			panel_InputName.SetActive (false);
			panel_ModelChoose.SetActive (false);
		}

		string GetDateString ()
		{
			// Month and day are not zero-padded.
			return DateTime.Now.Year.ToString () + "年" + DateTime.Now.Month + "月" + DateTime.Now.Day + "日";
		}
	}
}
