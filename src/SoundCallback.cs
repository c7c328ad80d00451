/*
 * Plays fixed global sounds through AudioManager, one AudioID per method, and keeps no state.
 */
using RenneVan;
using UnityEngine;

public class SoundCallback : MonoBehaviour
{
    public void PlaySkipPassSound()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.sfx_Skip_Pass_Popup);
    }

    public void PlayShatterSound()
    {
        // The shatter moment plays the wrong-answer effect.
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_wrong_anwser_FX);
    }

    public void PlayWindowFlipSound()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_window_flip);
    }

    public void PlayEndStreakSound()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.sj_sfx_end_streak);
    }

    public void PlayDashModeCardIn()
    {
        // Uses the same sound ID as PlaySkipPassSound.
        Singleton<AudioManager>.Instance.Play(AudioID_Global.sfx_Skip_Pass_Popup);
    }

    public void PlayDashModeIntroOut()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.title_intro_animation_out);
    }

    public void PlaySwapInSound()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_swap_in);
    }

    public void PlayBeepSound()
    {
        // Plays the timer beep each time it is invoked.
        Singleton<AudioManager>.Instance.Play(AudioID_Global.sj_timer_beep);
    }
}
