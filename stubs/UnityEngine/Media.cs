// Stand-in for the Unity engine: sprites, textures, fonts and audio (nothing is drawn or heard; values are kept).
using System;

namespace UnityEngine {
	public class Sprite : Object {}

	public class Texture : Object {}

	public enum TextureFormat { ARGB32 = 5 }

	public sealed class Texture2D : Texture {
		byte[] data;
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {}
		public bool LoadImage(byte[] data) {
			this.data = data;
			return true;
		}
		public byte[] EncodeToPNG() { return data ?? new byte[0]; }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class Font : Object {
		public Font() {}
		public Font(string name) { this.name = name; }
	}

	public sealed class AudioClip : Object {
		int samples, frequency;
		public float length { get { return frequency == 0 ? 0 : samples / (float)frequency; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	// Plays in game time: isPlaying from the start (after any delay) until the clip's length has passed, or until Stop when looping.
	public sealed class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		[NonSerialized] bool playing;
		[NonSerialized] float start;

		public void Play() { PlayDelayed(0); }
		public void PlayDelayed(float delay) {
			playing = clip != null && isActiveAndEnabled;
			start = Time.time + delay;
		}
		public void Stop() { playing = false; }
		public bool isPlaying {
			get { return playing && clip && Time.time >= start && (loop || Time.time < start + clip.length); }
		}
		internal override void Disabled() { playing = false; }
	}
}
