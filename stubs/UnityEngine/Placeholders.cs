// Stand-in for the Unity engine: art and devices as blank placeholders that keep their state (animation, particles, renderers, audio, GUI).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unity placeholders that keep state but draw, sound or vibrate nothing; a played animation
	/// clip's time runs from Engine.now.
	/// </summary>
	public class AnimationState
	{
		public string name;
		public float length, speed = 1;
		internal double start;
		internal bool playing;
		public float time => playing ? (float)(Engine.now - start) * speed : 0;
		public float normalizedSpeed { get => speed / length; set => speed = value * length; }
	}

	// clips come as "name:length" (seconds); a played clip counts as playing for its length
	public class Animation : Behaviour, IEnumerable
	{
		string[] clipList = new string[0];
		[NonSerialized] List<AnimationState> states;
		public string[] clips { get => clipList; set { clipList = value; states = null; } }
		List<AnimationState> States => states ??= clipList.Select(c => c.Split(':')).Select(p => new AnimationState
			{ name = p[0], length = p.Length > 1 ? float.Parse(p[1], CultureInfo.InvariantCulture) : 1 }).ToList();

		public AnimationState this[string name] => States.Find(s => s.name == name);
		public int GetClipCount() => States.Count;
		public IEnumerator GetEnumerator() => States.GetEnumerator();
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in States) o.playing = false;
			s.playing = true;
			s.start = Engine.now;
			return true;
		}
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public float startSize = 1, startSpeed = 5, startLifetime = 5;
		[NonSerialized] bool playing;
		public bool isPlaying => playing;
		public void Play(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) p.playing = true; }
		public void Simulate(float t, bool withChildren = true, bool restart = true) { foreach (ParticleSystem p in Family(withChildren)) p.playing = false; }
		IEnumerable<ParticleSystem> Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		public Material material { get => mat ??= new Material(); set => mat = value; }
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { public float lengthScale = 2; }
	public class Material : Object { public Color color = Color.white; public Texture mainTexture; }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		/// <summary>
		/// Plays no sound here, unlike Unity, which plays the clip.
		/// </summary>
		public void Play() { }
	}

	public static class Handheld
	{
		public static int vibrations;
		/// <summary>
		/// Counts calls here; Unity vibrates the device instead.
		/// </summary>
		public static void Vibrate() => vibrations++;
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogDensity;
	}

	public static class GUI
	{
		/// <summary>
		/// Draws nothing here, unlike Unity.
		/// </summary>
		public static void Label(Rect position, string text) { }
	}

	public class GUIText : Behaviour
	{
		public string text;
	}
}
