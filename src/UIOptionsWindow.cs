/*
 * Options screen that loads persisted volume, mouse-sensitivity, mouse-invert and fullscreen
 * settings into its controls when shown. Apply saves all five values, calls
 * GameFacade.ApplySettings, and returns to the main menu. Cancel returns without saving, so any
 * control changes are dropped.
 */
using UnityEngine;

class UIOptionsWindow : UIWindow {

	public const string PREFAB_PATH = "UI/UIOptions";

	public UISlider soundSlider;
	public UISlider musicSlider;
	public UISlider mouseSensitivitySlider;
	public UICheckbox mouseInvertedCheckBox;
	public UICheckbox fullscreenCheckbox;

	public override void OnWindowShow() {
		base.OnWindowShow();

		soundSlider.sliderValue = GameFacade.dataStorage.GetFloat(DataStorage.KEY_SOUND_VOLUME, 1.0f);
		musicSlider.sliderValue = GameFacade.dataStorage.GetFloat(DataStorage.KEY_MUSIC_VOLUME, 1.0f);
		// With nothing stored this shows 0.4, whereas UIGameMenu falls back to 0.5.
		mouseSensitivitySlider.sliderValue = GameFacade.dataStorage.GetFloat(DataStorage.KEY_MOUSE_SENSITIVITY, 0.4f);
		fullscreenCheckbox.isChecked = GameFacade.dataStorage.GetBool(DataStorage.KEY_FULLSCREEN, false);
		mouseInvertedCheckBox.isChecked = GameFacade.dataStorage.GetBool(DataStorage.KEY_MOUSE_INVERTED, false);
	}

	public void OnApplyButton() {
		GameFacade.dataStorage.SetFloat(DataStorage.KEY_SOUND_VOLUME, soundSlider.sliderValue);
		GameFacade.dataStorage.SetFloat(DataStorage.KEY_MUSIC_VOLUME, musicSlider.sliderValue);
		GameFacade.dataStorage.SetFloat(DataStorage.KEY_MOUSE_SENSITIVITY, mouseSensitivitySlider.sliderValue);
		GameFacade.dataStorage.SetBool(DataStorage.KEY_FULLSCREEN, fullscreenCheckbox.isChecked);
		GameFacade.dataStorage.SetBool(DataStorage.KEY_MOUSE_INVERTED, mouseInvertedCheckBox.isChecked);

        GameFacade.ApplySettings();

        GameFacade.windowManager.ShowWindow(UIMainMenuWindow.PREFAB_PATH, false);
	}

	public void OnCancelButton() {
		GameFacade.windowManager.ShowWindow(UIMainMenuWindow.PREFAB_PATH, false);
	}
}
