/*
 * Reads commands from standard input and replays them on a scene built in code. Init_Scene creates
 * the object tree through Add and runs the first frame. Run turns each line into typed text, a tap
 * or a key press, then runs one Host.Frame. Print_Screen reports which panels in screenPaths are
 * active, plus the two certificate texts. Main calls these in that order until input ends, then
 * Host.Unload sends OnDestroy.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace FenbeLio.Example
{
	/// <summary>
	/// Plays Unity's part: builds the scene, then runs one frame after each command read from standard input.
	/// </summary>
	public static class Program
	{
		static string[] screenPaths = {
			"UI/Canvas/Panel_Choose/Panel_InputName",
			"UI/Canvas/Panel_Choose/Panel_ModelChoose",
			"UI/Canvas/Panel_TakePhoto",
			"UI/Canvas/Panel_PhotoOpt",
			"UI/Canvas_WaterMark"
		};

		static void Main ()
		{
			Init_Scene ();
			Print_Screen ();
			string line;
			while ((line = Console.ReadLine ()) != null) {
				Run (line);
			}
			Host.Unload ();
		}

		/// <summary>
		/// Builds what the scene holds, children before the component whose Awake finds them, runs the
		/// first frame and starts Vuforia.
		/// </summary>
		public static void Init_Scene ()
		{
			// Clears any earlier scene first, so the tests can call this once per test; objects
			// left from before then compare equal to null.
			Host.Unload ();
			Screen.width = 1080;
			Screen.height = 1920;
			LayerMask.layers ["WaterMark"] = 8;
			Add ("UI/UICamera").AddComponent<Camera> ().cullingMask = 1 << LayerMask.NameToLayer ("UI");
			Add ("UI/Canvas_WaterMark").layer = LayerMask.NameToLayer ("WaterMark");
			Add ("UI/Canvas/Panel_Choose/Panel_InputName/Panel/Panel_Body/Panel_InputName/Button_Sure");
			Add ("UI/Canvas/Panel_Choose/Panel_InputName/Panel/Panel_Body/Panel_InputName/InputField").AddComponent<InputField> ();
			Add ("UI/Canvas/Panel_Choose/Panel_ModelChoose/Panel_Btns/Button_1");
			Add ("UI/Canvas/Panel_Choose/Panel_ModelChoose/Panel_Btns/Button_2");
			Add ("UI/Canvas/Panel_Choose").AddComponent<Model_Choose> ();
			Add ("UI/Canvas/Panel_TakePhoto/Button_Focus");
			foreach (string name in new[] { "Button_WaterMark", "Button_TakePhoto", "Button_Back" }) {
				Add ("UI/Canvas/Panel_TakePhoto/Panel_Btns/" + name);
			}
			// Added after its buttons because AddComponent on an active object runs Awake at once,
			// and Model_TakePhoto's Awake takes transform.Find(...).gameObject for Button_Focus
			// and the three Panel_Btns buttons, so any still missing would throw there.
			Add ("UI/Canvas/Panel_TakePhoto").AddComponent<Model_TakePhoto> ();
			Add ("UI/Canvas/Panel_PhotoOpt/RawImage_Photo").AddComponent<RawImage> ();
			foreach (string name in new[] { "Button_Save", "Button_WeChat", "Button_Moments", "Button_Back" }) {
				Add ("UI/Canvas/Panel_PhotoOpt/Panel_Btns/" + name);
			}
			Add ("UI/Canvas/Panel_PhotoOpt").AddComponent<Model_PhotoOpt> ();
			Add ("ARCamera").AddComponent<CameraSettings> ();
			Add ("ImageTarget/Diploma/Text_Name").AddComponent<Text> ();
			Add ("ImageTarget/Diploma/Text_Date").AddComponent<Text> ();
			Add ("ImageTarget").AddComponent<ModelManager> ();
			Add ("FenbeLioManager").AddComponent<FenbeLioManager> ();
			Host.Frame ();
			VuforiaARController.Instance.Start ("Vuforia/FenbeLio.xml");
		}

		// Finds or makes each object along the path.
		static GameObject Add (string path)
		{
			GameObject go = null;
			foreach (string name in path.Split ('/')) {
				GameObject found = go == null ? GameObject.Find (name) : go.transform.Find (name)?.gameObject;
				if (found == null) {
					found = new GameObject (name);
					if (go != null) {
						found.transform.parent = go.transform;
					}
				}
				go = found;
			}
			return go;
		}

		/// <summary>
		/// One command (type NAME TEXT, click NAME, key KEY, or an empty line), then one frame and the screen line.
		/// </summary>
		public static void Run (string line)
		{
			// Splits into at most three words, so typed text keeps its spaces: "type InputField
			// Team A" gives type, InputField and "Team A". An empty line gives one empty word and
			// falls to the "" case.
			string[] words = line.Split (' ', 3);
			string name = words.Length > 1 ? words [1] : string.Empty;
			GameObject target = GameObject.Find (name);
			switch (words [0]) {
			case "type":
				if (target != null) {
					target.GetComponent<InputField> ().text = words.Length > 2 ? words [2] : string.Empty;
				} else {
					Console.WriteLine ("no active object named " + name);
				}
				break;
			case "click":
				if (!Host.Tap (name)) {
					Console.WriteLine ("no active object named " + name);
				}
				break;
			case "key":
				// Case-insensitive, so "key g" gives KeyCode.G; Host.Frame clears keysDown at its
				// end, so GetKeyDown sees the key for one frame only.
				if (Enum.TryParse (name, true, out KeyCode key)) {
					Input.keysDown.Add (key);
				} else {
					Console.WriteLine ("no key " + name);
				}
				break;
			case "":
				break;
			default:
				Console.WriteLine ("unknown command: " + line);
				break;
			}
			Host.Frame ();
			Print_Screen ();
		}

		static void Print_Screen ()
		{
			string shown = string.Join (" ", screenPaths.Where (p => GameObject.Find (p) != null).Select (p => p.Substring (p.LastIndexOf ('/') + 1)));
			string certificate = GameObject.Find ("ImageTarget/Diploma/Text_Name").GetComponent<Text> ().text + " " + GameObject.Find ("ImageTarget/Diploma/Text_Date").GetComponent<Text> ().text;
			Console.WriteLine ("screen: " + shown + " | certificate: " + certificate);
		}
	}
}
