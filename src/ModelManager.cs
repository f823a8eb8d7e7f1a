using UnityEngine;
using UnityEngine.UI;

namespace FenbeLio
{
	/// <summary>
	/// The AR content on the image target; writes the certificate's name and date.
	/// </summary>
	public class ModelManager : MonoBehaviour
	{
		public static ModelManager instance;

		Text txt_Name;
		Text txt_Date;

		void Awake ()
		{
			instance = this;
			txt_Name = transform.Find ("Diploma/Text_Name").GetComponent<Text> ();
			txt_Date = transform.Find ("Diploma/Text_Date").GetComponent<Text> ();
		}

		public void SetNameForDiploma (string name)
		{
			txt_Name.text = name;
		}

		public void SetDateForDiploma (string date)
		{
			txt_Date.text = date;
		}
	}
}
