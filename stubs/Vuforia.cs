// Stand-in for Vuforia: no camera and no tracking. It keeps the data sets and which of them are active,
// and prints what the camera and the tracker are told; the host starts it with VuforiaARController.Instance.Start.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
	public class VuforiaARController
	{
		public static VuforiaARController Instance { get; } = new VuforiaARController ();

		List<Action> startedCallbacks = new List<Action> ();

		public void RegisterVuforiaStartedCallback (Action callback)
		{
			startedCallbacks.Add (callback);
		}

		public void UnregisterVuforiaStartedCallback (Action callback)
		{
			startedCallbacks.Remove (callback);
		}

		// The host's call: a fresh tracker with these data sets loaded and active, then the started callbacks.
		public void Start (params string[] dataSetPaths)
		{
			ObjectTracker tracker = TrackerManager.Instance.tracker = new ObjectTracker ();
			foreach (string path in dataSetPaths) {
				DataSet dataSet = new DataSet { Path = path };
				tracker.dataSets.Add (dataSet);
				Debug.Log ("Vuforia: data set loaded " + path);
				tracker.ActivateDataSet (dataSet);
			}
			CameraDevice.Instance.Init (CameraDevice.CameraDirection.CAMERA_DEFAULT);
			CameraDevice.Instance.Start ();
			tracker.Start ();
			foreach (Action callback in startedCallbacks.ToList ()) {
				callback ();
			}
		}
	}

	public class TrackerManager
	{
		public static TrackerManager Instance { get; } = new TrackerManager ();

		internal ObjectTracker tracker;

		public T GetTracker<T> () where T : class => tracker as T;
	}

	public class DataSet
	{
		public string Path { get; internal set; }
	}

	public class ObjectTracker
	{
		internal List<DataSet> dataSets = new List<DataSet> ();
		List<DataSet> activeDataSets = new List<DataSet> ();

		public IEnumerable<DataSet> GetDataSets () => dataSets;

		public IEnumerable<DataSet> GetActiveDataSets () => activeDataSets;

		public bool ActivateDataSet (DataSet dataSet)
		{
			activeDataSets.Add (dataSet);
			Debug.Log ("Vuforia: data set activated " + dataSet.Path);
			return true;
		}

		public bool DeactivateDataSet (DataSet dataSet)
		{
			Debug.Log ("Vuforia: data set deactivated " + dataSet.Path);
			return activeDataSets.Remove (dataSet);
		}

		public bool Start ()
		{
			Debug.Log ("Vuforia: tracker started");
			return true;
		}

		public void Stop ()
		{
			Debug.Log ("Vuforia: tracker stopped");
		}
	}

	public class CameraDevice
	{
		public enum CameraDirection
		{
			CAMERA_DEFAULT
		}

		public static CameraDevice Instance { get; } = new CameraDevice ();

		/// <summary>
		/// Init and Start always return true here; Vuforia returns false when the camera fails.
		/// </summary>
		public bool Init (CameraDirection cameraDirection)
		{
			Debug.Log ("Vuforia: camera initialised " + cameraDirection);
			return true;
		}

		public bool Start ()
		{
			Debug.Log ("Vuforia: camera started");
			return true;
		}

		public bool Stop ()
		{
			Debug.Log ("Vuforia: camera stopped");
			return true;
		}

		public bool Deinit ()
		{
			Debug.Log ("Vuforia: camera deinitialised");
			return true;
		}
	}

	public class CameraSettings : MonoBehaviour
	{
		public void TriggerAutofocusEvent ()
		{
			Debug.Log ("Vuforia: autofocus triggered");
		}
	}
}
