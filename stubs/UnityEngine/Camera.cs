// Stand-in for the Unity engine: Camera (perspective), Screen and Input (set by the Engine driver).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Projects with fieldOfView over Screen's size, 1136 by 640 unless a test sets it; Screen and
	/// Input hold only what the Engine driver sets.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		/// <summary>
		/// These are fixed constants here, whereas each Unity camera has its own settable clip
		/// planes.
		/// </summary>
		internal const float nearClipPlane = 0.3f, farClipPlane = 1000;

		public static Camera main => Engine.cameras.Find(c => c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy);
		public static Camera mainCamera => main;

		// the direction through a screen point, in camera space, with depth 1
		Vector3 View(float sx, float sy)
		{
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360);
			return new Vector3((2 * sx / Screen.width - 1) * h * Screen.width / Screen.height, (2 * sy / Screen.height - 1) * h, 1);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + transform.rotation * (View(p.x, p.y) * p.z);
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * View(p.x, p.y));
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = (float)Math.Tan(fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
			return new Vector3((v.x / (v.z * h * aspect) + 1) * Screen.width / 2, (v.y / (v.z * h) + 1) * Screen.height / 2, v.z);
		}
	}

	public static class Screen
	{
		public static int width = 1136, height = 640, sleepTimeout;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		internal static bool held, down, up;
		internal static float scroll;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly Touch[] touches = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
	}
}
