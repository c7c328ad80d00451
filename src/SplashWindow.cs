/*
 * Shows a splash screen that turns off multi-touch, applies the saved mute settings to the SFX and
 * music banks, starts menu music unless it is already playing, and connects the purchase manager
 * when the network is reachable. The idle-state update then counts down and, once time runs out,
 * opens the background and main menu windows and closes itself.
 */
using DaltaZo;
using static DaltaZo.WindowID;
using UnityEngine;

public class SplashWindow : Window
{
    /// <summary>
    /// Seconds left before leaving the splash. Start sets it to 2.0 and each idle update subtracts
    /// the frame time.
    /// </summary>
    float m_SplashTimer;
    AsyncOperation m_AsyncOperation;

   
    // Use this for initialization
    void Start()
    {
        //Prevent multi touches
        Input.multiTouchEnabled = false;
        Singleton<RenneVan.AudioManager>.Instance.MuteBank(RenneVan.AudioBankID.SFX, Singleton<GameplayManager>.Instance.SfxMuted);
        Singleton<RenneVan.AudioManager>.Instance.MuteBank(RenneVan.AudioBankID.MUSIC, Singleton<GameplayManager>.Instance.MusicMuted);
        if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.Music_Menu))
        {
            Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.Music_Menu, null);
        }       
        m_SplashTimer = 2.0f;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Singleton<PurchaseManager>.Instance.Connect(null);
        }
    }

    protected override void StateIdle_Update()
    {
        base.StateIdle_Update();

        m_SplashTimer -= Time.deltaTime;

        // Using <= rather than == still fires when a frame overshoots zero, e.g. 0.01 minus 0.016.
        if (m_SplashTimer <= 0.0f)
        {
            Singleton<WindowManager>.Instance.AddWindow(ID.BackGroundWindow, null);
            Singleton<WindowManager>.Instance.AddWindow(ID.MainMenuWindow, null);
            Close(false);
        }
       
    }
}
