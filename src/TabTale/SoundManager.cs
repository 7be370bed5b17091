/*
 * Plays sounds on layers. PlaySound loads Resources/Sounds/<first key> and plays it on that
 * layer's own AudioSource, replacing whatever that layer held. Each source sits on a child named
 * SoundLayer_<layer>, made on first use. Mute state is kept in a set, so a muted layer refuses new
 * sounds, and it is also applied to sources that already exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
	public enum SoundLayer
	{
		Main,
		Music
	}

	/// <summary>
	/// Plays the clips kept under Resources/Sounds, one AudioSource per layer.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		private Dictionary<SoundLayer, AudioSource> mSources = new Dictionary<SoundLayer, AudioSource>();
		private HashSet<SoundLayer> mMutedLayers = new HashSet<SoundLayer>();

		public void PlaySound(List<string> soundList, SoundLayer layer = SoundLayer.Main, bool isLooping = false)
		{
			if (IsLayerMuted(layer))
				return;
			// Only the first key is used, and the list must hold at least one.
			string path = "Sounds/" + soundList[0];
			AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			if (clip == null)
			{
				Debug.LogWarning("SoundManager: no clip at " + path);
				return;
			}
			AudioSource source = GetSource(layer);
			source.clip = clip;
			source.loop = isLooping;
			source.Play();
		}

		public void StopSoundLayer(SoundLayer layer)
		{
			if (mSources.ContainsKey(layer))
				mSources[layer].Stop();
		}

		public bool IsLayerMuted(SoundLayer layer)
		{
			return mMutedLayers.Contains(layer);
		}

		public void MuteAllLayers()
		{
			SetAllMuted(true);
		}

		public void UnMuteAllLayers()
		{
			SetAllMuted(false);
		}

		private void SetAllMuted(bool pMuted)
		{
			foreach (SoundLayer layer in System.Enum.GetValues(typeof(SoundLayer)))
			{
				if (pMuted)
					mMutedLayers.Add(layer);
				else
					mMutedLayers.Remove(layer);
				if (mSources.ContainsKey(layer))
					mSources[layer].mute = pMuted;
			}
		}

		private AudioSource GetSource(SoundLayer layer)
		{
			// Made on demand, so StopSoundLayer on a layer that never played does nothing.
			if (!mSources.ContainsKey(layer))
			{
				GameObject go = new GameObject("SoundLayer_" + layer);
				go.transform.SetParent(transform);
				AudioSource source = go.AddComponent<AudioSource>();
				// Off so a new source stays silent until a clip is set and played.
				source.playOnAwake = false;
				mSources[layer] = source;
			}
			return mSources[layer];
		}
	}
}
