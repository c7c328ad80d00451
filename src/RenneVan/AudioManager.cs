using UnityEngine;

namespace RenneVan
{
	// Plays the events of the registered sound banks.
	public class AudioManager : Singleton<AudioManager>
	{
		public void Register(string i_BankName, AudioHandler i_Handler) { }
		public void Unregister(string i_BankName) { }
		public void Play(AudioID_Global i_ID, Transform i_Transform = null) { }
		public void Play(string i_ID, Transform i_Transform = null) { }
		public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform, float i_StartTime) { }
		public void Stop(AudioID_Global i_ID) { }
		public void Pause(AudioID_Global i_ID) { }
		public bool IsPlaying(AudioID_Global i_ID) { return false; }
		public void MuteBank(AudioBankID i_Bank, bool i_Mute) { }
		public void SetFloat(string i_Name, float i_Value) { }
		public void AddFloatFade(string i_Name, float i_From, float i_To, float i_Seconds) { }
	}
}
