/*
 * Keeps the sound banks that register by name and forwards each play, stop, pause or query to all
 * of them. Mute states are remembered by bank name, so a bank that registers later starts muted as
 * asked. Mixer parameters are set directly or faded over time in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace RenneVan
{
	// Plays the events of the registered sound banks, mutes banks (even before they register) and drives the mixer.
	public class AudioManager : Singleton<AudioManager>
	{
		public AudioMixer m_AudioMixer;

		/// <summary>
		/// Registering a name again replaces the earlier handler.
		/// </summary>
		private Dictionary<string, AudioHandler> m_Banks = new Dictionary<string, AudioHandler>();
		/// <summary>
		/// Outlives registration: Register applies the remembered state when the bank arrives.
		/// </summary>
		private Dictionary<string, bool> m_MutedBanks = new Dictionary<string, bool>();

		public void Register(string i_BankName, AudioHandler i_Handler)
		{
			m_Banks[i_BankName] = i_Handler;
			bool mute;
			if (m_MutedBanks.TryGetValue(i_BankName, out mute))
			{
				Mute(i_Handler, mute);
			}
		}

		public void Unregister(string i_BankName)
		{
			m_Banks.Remove(i_BankName);
		}

		public void Play(AudioID_Global i_ID, Transform i_Transform = null)
		{
			foreach (AudioHandler bank in Banks())
			{
				bank.Play(i_ID, i_Transform);
			}
		}

		public void Play(string i_ID, Transform i_Transform = null)
		{
			foreach (AudioHandler bank in Banks())
			{
				bank.Play(i_ID, i_Transform);
			}
		}

		public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform, float i_StartTime)
		{
			foreach (AudioHandler bank in Banks())
			{
				bank.PlayAtTime(i_ID, i_Transform, i_StartTime);
			}
		}

		public void Stop(AudioID_Global i_ID)
		{
			foreach (AudioHandler bank in Banks())
			{
				bank.Stop(i_ID);
			}
		}

		public void Pause(AudioID_Global i_ID)
		{
			foreach (AudioHandler bank in Banks())
			{
				bank.Pause(i_ID);
			}
		}

		/// <summary>
		/// True as soon as any bank reports the event playing.
		/// </summary>
		public bool IsPlaying(AudioID_Global i_ID)
		{
			foreach (AudioHandler bank in Banks())
			{
				if (bank.IsPlaying(i_ID))
				{
					return true;
				}
			}
			return false;
		}

		public void MuteBank(AudioBankID i_Bank, bool i_Mute)
		{
			m_MutedBanks[i_Bank.ToString()] = i_Mute;
			AudioHandler bank;
			if (m_Banks.TryGetValue(i_Bank.ToString(), out bank))
			{
				Mute(bank, i_Mute);
			}
		}

		public void SetFloat(string i_Name, float i_Value)
		{
			m_AudioMixer.SetFloat(i_Name, i_Value);
		}

		public void AddFloatFade(string i_Name, float i_From, float i_To, float i_Seconds)
		{
			StartCoroutine(FloatFade(i_Name, i_From, i_To, i_Seconds));
		}

		private IEnumerator FloatFade(string i_Name, float i_From, float i_To, float i_Seconds)
		{
			// Sets the interpolated value once a frame; for a 1 s fade from -80 to 0, half a
			// second in gives -40. The final SetFloat lands exactly on i_To, and a zero duration
			// sets it at once.
			for (float time = 0.0f; time < i_Seconds; time += Time.deltaTime)
			{
				SetFloat(i_Name, Mathf.Lerp(i_From, i_To, time / i_Seconds));
				yield return null;
			}
			SetFloat(i_Name, i_To);
		}

		// The banks as they are now: a played event may register or unregister one.
		private List<AudioHandler> Banks()
		{
			return new List<AudioHandler>(m_Banks.Values);
		}

		private void Mute(AudioHandler i_Bank, bool i_Mute)
		{
			// Muting applies to every event of the bank's controller.
			foreach (AudioEventBase audioEvent in i_Bank.m_controller.m_AudioEvents.Values)
			{
				audioEvent.Mute(i_Mute);
			}
		}
	}
}
