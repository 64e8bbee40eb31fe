// Stand-in for Unity (UnityEngine): AudioSource and AudioClip. Nothing is heard; a source plays
// its clip for the clip's length measured with Time.time, or until Stop when it loops. A clip's
// length is samples / frequency; missing art is a silent clip (AudioClip.Create).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip _clip;
		[SerializeField] float _volume = 1f;
		float _start;
		bool _started;

		public bool loop;
		public bool mute;

		public AudioClip clip
		{
			get { return _clip; }
			set
			{
				if (value != _clip)
					_started = false;
				_clip = value;
			}
		}

		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

		public void Play()
		{
			_started = _clip != null;
			_start = Time.time;
		}

		public void Stop()
		{
			_started = false;
		}

		public bool isPlaying
		{
			get { return _started && _clip != null && (loop || Time.time - _start < _clip.length); }
		}
	}
}
