/*
 * A lazily made singleton on a GameObject kept across scene loads, with one music source, one
 * voice source and eight sound sources. Every play goes through Play, which stops the source and
 * restarts it with a clip loaded from Resources. Lines queued with PlayVoiceQueued wait in a
 * first-in, first-out queue; Update drains it one line at a time whenever the voice source is
 * silent. PlayVoice and PlayVoiceIfNotPlaying bypass the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Sound
{
	/// <summary>
	/// Plays music, sounds and voice lines on channels of their own, kept across scenes. Queued voice lines play
	/// one after another; muting silences the music.
	/// </summary>
	public class SB_SoundManager : SB_Base
	{
		private const int SOUND_CHANNELS = 8;

		private static SB_SoundManager _instance;

		private AudioSource _music;
		private AudioSource _voice;
		private AudioSource[] _sounds;
		private readonly Queue<KeyValuePair<string, float>> _voiceQueue = new Queue<KeyValuePair<string, float>>();

		public static SB_SoundManager instance
		{
			get
			{
				// The audio sources are created only here, so the manager must be reached through
				// instance; a copy added any other way has none.
				if (_instance == null)
				{
					GameObject go = new GameObject("SB_SoundManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<SB_SoundManager>();
					_instance._music = go.AddComponent<AudioSource>();
					_instance._voice = go.AddComponent<AudioSource>();
					_instance._sounds = new AudioSource[SOUND_CHANNELS];
					for (int i = 0; i < SOUND_CHANNELS; i++)
					{
						_instance._sounds[i] = go.AddComponent<AudioSource>();
					}
				}
				return _instance;
			}
		}

		public bool muted
		{
			get { return _music.mute; }
			set { _music.mute = value; }
		}

		public void PlayMusic(string path, float volume = 1f)
		{
			Play(_music, path, volume, true);
		}

		/// <summary>
		/// Channel -1 takes the first free channel.
		/// </summary>
		public void PlaySound(string path, float volume = 1f, int channel = -1, bool loop = false)
		{
			// An out-of-range channel, such as 8 or -2, falls back to a free channel, just as -1
			// does.
			AudioSource source = channel >= 0 && channel < SOUND_CHANNELS ? _sounds[channel] : FreeChannel();
			Play(source, path, volume, loop);
		}

		public void PlayVoice(string path, float volume = 1f)
		{
			Play(_voice, path, volume, false);
		}

		/// <summary>
		/// Plays after the voice line now playing and those queued before it.
		/// </summary>
		public void PlayVoiceQueued(string path, float volume = 1f)
		{
			// Both checks are needed because between one line ending and Update dequeuing the
			// next, the voice is silent while the queue is not, and playing now would jump ahead.
			if (!VoicePlaying() && _voiceQueue.Count == 0)
			{
				PlayVoice(path, volume);
			}
			else
			{
				_voiceQueue.Enqueue(new KeyValuePair<string, float>(path, volume));
			}
		}

		public void PlayVoiceIfNotPlaying(string path, float volume = 1f)
		{
			if (!VoicePlaying())
			{
				PlayVoice(path, volume);
			}
		}

		public void ClearVOQueue()
		{
			_voiceQueue.Clear();
		}

		public bool VoicePlaying()
		{
			return _voice.isPlaying;
		}

		private void Update()
		{
			if (!_voice.isPlaying && _voiceQueue.Count > 0)
			{
				KeyValuePair<string, float> next = _voiceQueue.Dequeue();
				PlayVoice(next.Key, next.Value);
			}
		}

		private AudioSource FreeChannel()
		{
			foreach (AudioSource source in _sounds)
			{
				if (!source.isPlaying)
				{
					return source;
				}
			}
			// When all eight channels are busy, channel 0 is cut off and reused.
			return _sounds[0];
		}

		private void Play(AudioSource source, string path, float volume, bool loop)
		{
			source.Stop();
			source.clip = (AudioClip)Resources.Load(path, typeof(AudioClip));
			source.volume = volume;
			source.loop = loop;
			source.Play();
		}
	}
}
