namespace RenneVan
{
	// Every sound event of the banks; each name is the m_EventName of its event object in a bank prefab.
	public enum AudioID_Global
	{
		NONE = 0,
		Music_Menu,
		Music_Game,
		Music_Result,
		Daily_Double_Win,
		sfx_Skip_Pass_Popup,
		sj_sfx_end_streak,
		sj_sfx_numbers_fast,
		sj_sfx_numbers_in,
		sj_timer_beep,
		title_intro_animation,
		title_intro_animation_out,
		ui_swap_in,
		ui_window_flip,
		ui_wrong_anwser_FX,
	}
}
