/*
 * Options screen that mirrors the saved audio, graphics, language and display settings into UI
 * controls and writes changes back. LoadValues fills the controls shortly after Show. Each Set
 * method, called from a control, pushes one value into CSaveLoad.options or CGameOptions and
 * applies it right away. Resolution and quality are applied only in SaveAndBack, which also writes
 * the options to disk and returns to the main menu. Back closes the erase-progress popup if it is
 * open, and otherwise saves and leaves.
 */
using GartaLio;
using UnityEngine;
using UnityEngine.UI;

public class COptionsMenu : CMenu {

	[SerializeField]
	private Slider _masterVolume, _musicVolume, _fxVolume;
	[SerializeField]
	private Toggle _fullscreen;
	[SerializeField]
	private Slider _screenShake;
	[SerializeField]
	private Toggle _chromaticAberration;
	[SerializeField]
	private CLanguageOption _language;

	[SerializeField]
	private CResolutionOption _resolution;
	[SerializeField]
	private CQualityOption _quality;

	[SerializeField]
	private AudioClip _fxSample;

	[SerializeField]
	private CConfirmPopup _popup;

	[SerializeField]
	private string _eraseProgressWarning = "ERASE_PROGRESS_WARNING";

	#region API
	public override void Show() {
		base.Show();
		// Values are loaded 0.05 s after showing, not inside Show itself.
		StartCoroutine(CGame.ExecuteAfterTime(.05f, LoadValues));
	}

	public void LoadValues() {
		//Audio
		_masterVolume.value = CSaveLoad.options.masterVolume;
		_musicVolume.value = CSaveLoad.options.musicVolume;
		_fxVolume.value = CSaveLoad.options.fxVolume;

		//Graphics
		_fullscreen.isOn = Screen.fullScreen;
		// The slider holds half the stored intensity. For example, an intensity of 1.0 shows as
		// 0.5, and SetScreenShake doubles it back.
		_screenShake.value = CGameOptions.Inst.screenShakeIntensity * .5f;
		_chromaticAberration.isOn = CGameOptions.Inst.chromaticAberration;

		//General
		_language.SetValue(CGameOptions.Inst.language);

		//Computer
		_quality.SetValue(QualitySettings.GetQualityLevel());
		// The window's size: windowed, currentResolution is the desktop's.
		_resolution.SetValue(new Resolution { width = Screen.width, height = Screen.height });
	}

	public void SetMasterVolume() {
		CSaveLoad.options.masterVolume = _masterVolume.value;
		CAudioManager.Inst.SetMasterVolume(_masterVolume.value);
	}

	public void SetMusicVolume() {
		CSaveLoad.options.musicVolume = _musicVolume.value;
		CAudioManager.Inst.SetMusicVolume(_musicVolume.value);
	}

	public void SetFXVolume() {
		CSaveLoad.options.fxVolume = _fxVolume.value;
		CAudioManager.Inst.SetFxVolume(_fxVolume.value);
		// A sample sound plays so the player hears the new effects volume.
		CAudioManager.Inst.PlayFX(_fxSample);
	}

	public void SetFullscreen() {
		CGame.SetFullScreen(_fullscreen.isOn);
	}

	public void SetScreenShake() {
		CGameOptions.Inst.screenShakeIntensity = _screenShake.value * 2;
	}

	public void SetChromaticAberration() {
		CGameOptions.Inst.chromaticAberration = _chromaticAberration.isOn;
	}

	public void SetLanguage() {
		CGameOptions.Inst.language = _language.GetLanguage();
		// The extra language value is stored only when OTHER is chosen.
		if (CGameOptions.Inst.language == CIntegration.Lang.OTHER) {
			CGameOptions.Inst.otherLanguage = _language.GetOther();
		}
		CGameStrings.Inst.ChangeLanguage();
		// Quality option labels are refreshed after the language switch.
		_quality.ResetTexts();
	}

	public void SetResolution() {
	}

	public void SetQualityLevel() {
	}

	public void SaveAndBack() {
		Resolution res = _resolution.GetValue();
		// The chosen resolution is applied while keeping the current fullscreen state.
		Screen.SetResolution(res.width, res.height, Screen.fullScreen);
		QualitySettings.SetQualityLevel(_quality.GetValue());
		CSaveLoad.SaveOptions();
		CGlobalValues.SaveData();
		CGlobalValues.PlayBackSound();
		// The menu switch waits 0.05 s, after the back sound has started.
		StartCoroutine(CGame.ExecuteAfterTime(.05f, CMainUiManager.Inst.GoToMainMenu));
	}

	public void SetDefaults() {
		CSaveLoad.options.SetDefaults();
		CGameOptions.Inst.SetDefaults();
		// Both option stores are reset before the controls are reloaded from them.
		LoadValues();
	}

	public override void APIUpdate() {
		base.APIUpdate();

		if (CMainUiManager.Inst.BackPressed()) {
			// An open popup takes the back press as "cancel", so the player does not leave the
			// screen.
			if(_popup.IsVisible()) {
				_popup.OnAction(false);
			} else {
				SaveAndBack();
			}
		}
	}

	public void ConfirmEraseProgress(Selectable aOnHideSelect) {
		_popup.ShowMessage(CGameStrings.Inst.GetGeneral(_eraseProgressWarning), EraseProgress, aOnHideSelect);
	}

	public void EraseProgress(bool aValue) {
		// Progress, match records and save data are erased only when the popup reports
		// confirmation.
		if (aValue) {
			CProgress.Erase();
			CMatchDataCollection.Erase();
			CGameSaveData.Erase();
		}
	}
	#endregion
}
