/*
 * Each test's constructor sends the console into output and builds the example scene. The test
 * then drives that scene with Program.Run commands and checks the printed screen lines, log lines,
 * files and FenbeLioManager state. Run returns only what its own commands printed, through
 * Capture. Photos pulls every local photo path out of the log, so Dispose can delete those files
 * and their album copies after Host.Unload.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FenbeLio.Example;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

namespace FenbeLio.Tests
{
	/// <summary>
	/// The scene and the singletons are static, so all the tests sit in this one class and run one at a time,
	/// each on a scene of its own built as the example builds it.
	/// </summary>
	public class FenbeLioTests : IDisposable
	{
		const string album = "/storage/emulated/0/DCIM/Photos/";
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();

		static FenbeLioManager Manager => FenbeLioManager.instance;

		public FenbeLioTests ()
		{
			Console.SetOut (output);
			Program.Init_Scene ();
		}

		public void Dispose ()
		{
			Host.Unload ();
			Console.SetOut (console);
			// Each logged photo is looked for both where it was saved and under its file name in
			// the album; Where(File.Exists) skips any that a test already deleted.
			foreach (string path in Photos ().Concat (Photos ().Select (p => album + Path.GetFileName (p))).Where (File.Exists)) {
				File.Delete (path);
			}
		}

		/// <summary>
		/// Takes the path after the colon of each local-save log line; (.*) stops at the end of the
		/// line.
		/// </summary>
		string[] Photos () => Regex.Matches (output.ToString (), "保存图片到本地：(.*)").Select (m => m.Groups [1].Value).ToArray ();

		string Capture (Action action)
		{
			// Text printed before the action is cut off: with 120 characters already written and
			// 40 more from the action, only those last 40 come back.
			int from = output.ToString ().Length;
			action ();
			return output.ToString ().Substring (from);
		}

		string Run (params string[] lines) => Capture (() => Array.ForEach (lines, Program.Run));

		string ToOptions () => Run ("click Button_Sure", "click Button_1", "click Button_TakePhoto");

		[Fact]
		public void Start_ShowsNameScreenAndUnloadsStartupDataSet ()
		{
			Assert.Contains ("screen: Panel_InputName |", Run (""));
			Assert.Contains ("@Vuforia/FenbeLio.xml", output.ToString ());
			Assert.Equal (string.Empty, Manager.GetActiveDatasetName ());
			// Button_1 sits under Panel_ModelChoose, which is still inactive, so Find misses it.
			Assert.Contains ("no active object named Button_1", Run ("click Button_1"));
		}

		[Theory]
		[InlineData ("type InputField Team A", "Button_2", 1, "Team A")]
		[InlineData ("", "Button_1", 0, "示例团队")]
		public void NameAndModel_FillCertificateAndOpenPhotoScreen (string typing, string button, int modelID, string name)
		{
			Assert.Contains ("screen: Panel_ModelChoose |", Run (typing, "click Button_Sure"));
			string text = Run ("click " + button);
			DateTime today = DateTime.Now;
			Assert.Contains ("screen: Panel_TakePhoto Canvas_WaterMark | certificate: " + name + " " + today.Year + "年" + today.Month + "月" + today.Day + "日", text);
			Assert.Equal (modelID, Manager.modelID);
			Assert.Equal ("FenbeLio", Manager.GetActiveDatasetName ());
			Assert.DoesNotContain ("camera started", text);
		}

		[Fact]
		public void PhotoScreen_FocusWaterMarkAndBack ()
		{
			Run ("click Button_Sure", "click Button_1");
			Assert.Contains ("Vuforia: autofocus triggered", Run ("click Button_Focus"));
			Run ("click Button_WaterMark");
			Assert.True (Manager.BAddWaterMark);
			string text = Run ("click Button_Back");
			Assert.Contains ("TurnOff_Vuforia\nVuforia: tracker stopped\nVuforia: camera stopped", text);
			Assert.Contains ("screen: Panel_ModelChoose |", text);
		}

		[Fact]
		public void TakePhoto_WithWaterMark_ShowsAndSavesScreenSizedPhoto ()
		{
			Run ("click Button_Sure", "click Button_1", "click Button_WaterMark");
			// Tapped without a frame, so the capture is caught midway: the UI camera then sees
			// only layer 8 (1 << 8 = 256), and after the next frame it is back on layer 5 (1 << 5
			// = 32).
			Host.Tap ("Button_TakePhoto");
			Assert.Equal (1 << 8, Manager.UICamera.cullingMask);
			Assert.Contains ("screen: Panel_PhotoOpt |", Run (""));
			Assert.Equal (1 << 5, Manager.UICamera.cullingMask);
			Texture2D photo = (Texture2D) GameObject.Find ("RawImage_Photo").GetComponent<RawImage> ().texture;
			Assert.Equal ((1080, 1920, TextureFormat.RGB24), (photo.width, photo.height, photo.format));
			SixLabors.ImageSharp.IImageInfo png = SixLabors.ImageSharp.Image.Identify (Photos ().Single ());
			Assert.Equal ((1080, 1920), (png.Width, png.Height));
			Assert.EndsWith (".png", Photos ().Single ());
			// The file name holds the time from its seventh character on, as MMddHHmmss, and that
			// time must lie 0 to 5 seconds before now.
			DateTime taken = DateTime.ParseExact (Path.GetFileNameWithoutExtension (Photos ().Single ()).Substring (6), "MMddHHmmss", null);
			Assert.InRange ((DateTime.Now - taken).TotalSeconds, 0, 5);
		}

		[Fact]
		public void SaveToAlbum_CopiesOnceAndNotifiesGallery ()
		{
			ToOptions ();
			string copy = album + Path.GetFileName (Photos ().Single ());
			// The stub prints Android calls as class.method (args), and currentActivity reads back
			// as its own dotted name.
			Assert.Contains ("notifyPhotoCreated (com.unity3d.player.UnityPlayer.currentActivity, " + copy + ")", Run ("click Button_Save"));
			Assert.Equal (File.ReadAllBytes (Photos ().Single ()), File.ReadAllBytes (copy));
			Assert.StartsWith ("screen:", Run ("click Button_Save"));
			// Must not throw on an empty path; there is nothing else to assert.
			Manager.SaveTextureToAlbum (string.Empty);
		}

		[Theory]
		[InlineData ("Button_WeChat", "WeChat")]
		[InlineData ("Button_Moments", "WeChatMoments")]
		public void Share_SendsPhotoToPlatform (string button, string platform)
		{
			ToOptions ();
			string text = Run ("click " + button);
			Assert.Contains ("share successfully", text);
			Assert.Contains ("\"imagePath\":\"" + Photos ().Single () + "\"", text);
			Assert.Contains ("\"platform\":\"" + platform + "\"", text);
			File.Delete (Photos ().Single ());
			// With the file gone, the ShareSDK stub answers Fail, and the printed text carries its
			// stack and message.
			Assert.Contains ("fail! throwable stack = ShareSDK stand-in; error msg = image file not found", Run ("click " + button));
		}

		[Fact]
		public void BackFromOptions_DeletesPhotoAndTurnsArOn ()
		{
			ToOptions ();
			string text = Run ("click Button_Back");
			Assert.False (File.Exists (Photos ().Single ()));
			Assert.Contains ("screen: Panel_TakePhoto Canvas_WaterMark |", text);
			Assert.Contains ("Vuforia: camera started", text);
		}

		[Fact]
		public void KeyG_ReloadsOnlyDataSetsHoldingRecordedName ()
		{
			VuforiaARController.Instance.Start ("Vuforia/Model.xml", "Vuforia/FenbeLio.xml");
			// Model.xml comes first, so the active name is Model, which is the file name without
			// folder or extension.
			Assert.Equal ("Model", Manager.GetActiveDatasetName ());
			Run ("key G");
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker> ();
			// After G, only the FenbeLio data set is active again.
			Assert.Equal (new[] { "Vuforia/FenbeLio.xml" }, tracker.GetActiveDataSets ().Select (d => d.Path));
		}

		[Fact]
		public void TurnOnAndOff_EachActOnceOnly ()
		{
			string text = Capture (() => {
				Manager.TurnOff_Vuforia ();
				Manager.TurnOff_Vuforia ();
				Manager.TurnOn_Vuforia ();
				Manager.TurnOn_Vuforia ();
			});
			// Calling each method twice must stop the camera once and start it once.
			Assert.Single (Regex.Matches (text, "camera stopped"));
			Assert.Single (Regex.Matches (text, "camera started"));
		}

		[Fact]
		public void MergePictures_DrawsForegroundCentred ()
		{
			Color red = new Color (1, 0, 0, 1), blue = new Color (0, 0, 1, 1);
			Texture2D background = new Texture2D (6, 4, TextureFormat.ARGB32, false);
			background.SetPixels (Enumerable.Repeat (red, 24).ToArray ());
			Texture2D foreground = new Texture2D (2, 2, TextureFormat.ARGB32, false);
			foreground.SetPixels (new[] { blue, new Color (0, 1, 0, 0.5f), blue, new Color (0, 1, 0, 0) });
			Texture2D merged = Manager.MergePictures (background, foreground);
			// The 2x2 foreground goes at ((6-2)/2, (4-2)/2) = (2,1), so its blue pixel (0,0) lands
			// at (2,1).
			Assert.Equal (blue, merged.GetPixel (2, 1));
			// Foreground pixel (1,1) has alpha 0, so red shows through at (3,2).
			Assert.Equal (red, merged.GetPixel (3, 2));
			// Foreground pixel (1,0) is green at alpha 0.5 over red: 0.5 * green + 0.5 * red =
			// (0.5, 0.5, 0), with alpha 1.
			Assert.Equal (new Color (0.5f, 0.5f, 0, 1), merged.GetPixel (3, 1));
			Assert.Equal (red, merged.GetPixel (1, 1));
		}

		[Fact]
		public void Update_CopiesStoredFlag ()
		{
			PlayerPrefs.SetInt ("ASSETBUNDLES_DOWNLOADED", 1);
			Run ("");
			PlayerPrefs.SetInt ("ASSETBUNDLES_DOWNLOADED", 0);
			// The value is 1 although the stored flag was set back to 0, so the manager copied it
			// during the frame's Update.
			Assert.Equal (1, Manager.assetBundlesDownloaded);
		}
	}
}
