/*
 * Runs the options menu. Init, called once by the menu controller, writes default preferences for
 * any missing keys, sizes the stepped sliders, picks which graphics controls this platform shows
 * and sets the frame-rate cap. OnCreate then copies the current audio, game and graphics state
 * into the controls. The UI callbacks write changes back to PlayerPrefs, the audio managers,
 * Localizer or QualitySettings. Callbacks that check `initialized` ignore calls made before Init
 * finishes. Resolution and fullscreen choices are only staged in fields, and nothing changes on
 * screen until AcceptResolution.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;


using Nortevik.Localization;
using NowhereProphet.Progress;
using NowhereProphet.Save;
using NowhereProphet.Views;

namespace NowhereProphet.Menu
{
	public class OptionsScreen : AbstractScreenController
	{
		/// <summary>
		/// Supplied by Init. It is used for confirmation popups, the credits and refreshing
		/// main-menu buttons after a deletion.
		/// </summary>
		private MenuController controller;


		[Header("Audio")]
		[SerializeField]
		private Slider soundVolumeSlider;
		[SerializeField]
		private Slider musicVolumeSlider;

		[Header("Game")]
		[SerializeField]
		private Toggle helpToggle;
		[SerializeField]
		private Toggle weatherToggle;
		[SerializeField]
		private TextMeshProUGUI languageText;
		[SerializeField]
		private Button prevLangaugeButton;
		[SerializeField]
		private Button nextLangaugeButton;
		[SerializeField]
		private Slider textSpeedSlider;
		[SerializeField]
		private TextMeshProUGUI textSpeedDetails;
		[SerializeField]
		private Slider enemyCardSpeedSlider;
		[SerializeField]
		private TextMeshProUGUI enemyCardSpeedDetails;
		[SerializeField]
		private Slider tooltipDelaySlider;
		[SerializeField]
		private TextMeshProUGUI tooltipDelayDetails;

		/// <summary>
		/// These are default slider indices, not values. InitGameValues uses them when a key is
		/// missing, so index 2 stores 0.5 text speed, 2.0 enemy card speed and a 0.5 tooltip delay.
		/// </summary>
		private const int defaultTextSpeed = 2;
		private const int defaultEnemyCardSpeed = 2;
		private const int defaultTooltipDelay = 2;
		/// <summary>
		/// Each slider position indexes these arrays: PlayerPrefs stores the element and
		/// GetIndexForValue maps it back to a position. Text speed is shown as value × 200 percent
		/// (1.0 → 200%, 0.5 → 100%), and 0 shows the "instant" string.
		/// </summary>
		private readonly float[] textSpeedValues = new float[] { 1.0f, 0.75f, 0.5f, 0.25f, 0.0f };
		/// <summary>
		/// The -1 entry is not above 0, so its label is the "infinite" string rather than a time in
		/// seconds.
		/// </summary>
		private readonly float[] enemyCardSpeedValues = new float[] { -1.0f, 5.0f, 2.0f, 1.0f, 0.25f };
		private readonly float[] tooltipDelayValues = new float[] { 2.0f, 1.0f, 0.5f, 0.25f, 0.0f };

		[Header("Graphics")]
		[SerializeField]
		private GameObject gfxHeader;
		[SerializeField]
		private Slider resolutionSlider;
		[SerializeField]
		private TextMeshProUGUI resolutionText;
		[SerializeField]
		private Button resolutionButton;
		[SerializeField]
		private Slider qualitySlider;
		[SerializeField]
		private Toggle fullscreenToggle;

		[Header("Misc")]
		[SerializeField]
		private Button deleteSaveButton;
		[SerializeField]
		private Button deleteProgressButton;

		[Header("Other")]
		[SerializeField]
		private Animator anim;

		/// <summary>
		/// Index into Config.availableISOCodes. SetGameControls syncs it to the active Localizer
		/// language, and ShiftLanguage wraps it at both ends.
		/// </summary>
		private int currentLanguageIndex;
		/// <summary>
		/// Staged fullscreen choice. While it differs from Screen.fullScreen, the accept button
		/// stays enabled.
		/// </summary>
		private bool selectedFullscreen;
		/// <summary>
		/// Staged resolution that AcceptResolution applies. Only its width and height are compared
		/// or used.
		/// </summary>
		private Resolution selectedResolution;
		private bool initialized;


		public void Init(MenuController controller)
		{
			this.controller = controller;

			gameObject.SetActive(false); //Double-checking
			InitGameValues();
			InitGFXControls();

			SetTargetFPS();

			initialized = true;
		}

		/// <summary>
		/// Setting maxValue to length - 1 makes the whole slider positions 0–4 match array indices.
		/// Only missing keys are written, so saved preferences survive. The Set calls also fill in
		/// the detail labels.
		/// </summary>
		private void InitGameValues()
		{
			textSpeedSlider.maxValue = textSpeedValues.Length - 1;
			enemyCardSpeedSlider.maxValue = enemyCardSpeedValues.Length - 1;
			tooltipDelaySlider.maxValue = tooltipDelayValues.Length - 1;

			// A missing key is written as enabled, which SetHelpActive stores as 0.
			if (!PlayerPrefs.HasKey("helpDisabled"))
			{
				SetHelpActive(true);
			}

			if (!PlayerPrefs.HasKey("combatWeatherDisabled"))
			{
				SetWeatherActive(true);
			}

			if (!PlayerPrefs.HasKey("textRevealSpeed"))
			{
				SetTextSpeed(defaultTextSpeed);
			}

			if (!PlayerPrefs.HasKey("tooltipDelay"))
			{
				SetTooltipDelay(defaultTooltipDelay);
			}

			if (!PlayerPrefs.HasKey("enemyCardSpeed"))
			{
				SetEnemyCardSpeed(defaultEnemyCardSpeed);
			}
		}

		/// <summary>
		/// Level 0 hides the graphics header and quality control. Level 1 shows quality only. Level
		/// 2 adds fullscreen and resolution. The parent objects are toggled, so each control's
		/// surrounding row hides with it.
		/// </summary>
		private void InitGFXControls()
        {
			int gfxControlsLevel = GetGFXControlsLevel();
			gfxHeader.SetActive(gfxControlsLevel > 0);

			if(gfxControlsLevel > 0)
            {
				// Each quality level index maps to one slider step.
				qualitySlider.maxValue = QualitySettings.names.Length - 1;
			}

			if(gfxControlsLevel > 1)
            {
				resolutionSlider.maxValue = Screen.resolutions.Length - 1;
			}

			fullscreenToggle.transform.parent.gameObject.SetActive(gfxControlsLevel == 2);
			resolutionSlider.transform.parent.gameObject.SetActive(gfxControlsLevel == 2);
			resolutionText.transform.parent.gameObject.SetActive(gfxControlsLevel == 2);
			qualitySlider.transform.parent.gameObject.SetActive(gfxControlsLevel > 0);
		}

		private int GetGFXControlsLevel()
        {
			// Standalone players get full controls; WebGL and the macOS/Windows editors get
			// quality only.
			switch(Application.platform)
            {
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.LinuxPlayer:
					return 2;

				case RuntimePlatform.WebGLPlayer:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					return 1;

				//Too lazy to cover everything - just default to neither.
				default:
					return 0;
			}
		}

		/// <summary>
		/// Quality levels 0 and 1 cap the frame rate at 30, and higher levels cap it at 60. This
		/// runs again after every quality change.
		/// </summary>
		private void SetTargetFPS()
        {
			if(QualitySettings.GetQualityLevel() < 2)
            {
				Application.targetFrameRate = 30;
			}
            else
            {
				Application.targetFrameRate = 60;
			}
        }

		public override void OnCreate(ScreenParams screenParams)
		{
			base.OnCreate(screenParams);

			// The menu background is shown, then all three control groups are refreshed from live
			// state each time the screen is created.
			MenuBackgroundView.Show(true);
			

			SetAudioControls();
			SetGameControls();
			SetGFXControls();
		}

		public override void OnShown(ScreenParams screenParams)
		{
			base.OnShown(screenParams);

			// May show the translation help once for the language active when the screen appears.
			DoLanguageTut(Config.availableISOCodes[currentLanguageIndex]);
		}
		#region Initial Screen Setups

		/// <summary>
		/// The managers hold volume as 0–1 while the sliders run 0–10, so 0.7 becomes 7.
		/// SetSoundVolume and SetMusicVolume scale back by 0.1.
		/// </summary>
		private void SetAudioControls()
		{
			soundVolumeSlider.value = SoundManager.Get().GetVolume() * 10;
			musicVolumeSlider.value = MusicManager.Get().GetVolume() * 10;
		}

		private void SetGameControls()
		{
			//Language
			for (int i = 0; i < Config.availableISOCodes.Length; i++)
			{
				// If several entries match, the last one wins. If none match, the index keeps its
				// previous value.
				if (Config.availableISOCodes[i] == Localizer.currentIsoCode)
				{
					currentLanguageIndex = i;
				}
			}

			// A stored 0 means enabled. GetInt returns 0 for a missing key, so a missing key reads
			// as on.
			helpToggle.isOn = PlayerPrefs.GetInt("helpDisabled") == 0;
			weatherToggle.isOn = PlayerPrefs.GetInt("combatWeatherDisabled") == 0;

			textSpeedSlider.value = GetIndexForValue(PlayerPrefs.GetFloat("textRevealSpeed"), textSpeedValues);
			enemyCardSpeedSlider.value = GetIndexForValue(PlayerPrefs.GetFloat("enemyCardSpeed"), enemyCardSpeedValues);
			tooltipDelaySlider.value = GetIndexForValue(PlayerPrefs.GetFloat("tooltipDelay"), tooltipDelayValues);

			// Re-applying the slider positions refreshes the detail labels and rewrites the stored
			// values from the arrays.
			SetTextSpeed(textSpeedSlider.value);
			SetEnemyCardSpeed(enemyCardSpeedSlider.value);
			SetTooltipDelay(tooltipDelaySlider.value);

			// Each delete button is clickable only while its save file exists.
			deleteSaveButton.interactable = (SaveFileWriter.SaveFileExists("convoyData"));
			deleteProgressButton.interactable = (SaveFileWriter.SaveFileExists("progressData"));
		}

		/// <summary>
		/// Finds the array position of a stored float using Mathf.Approximately. For example, 0.75
		/// in textSpeedValues gives 1. It returns -1 when nothing matches.
		/// </summary>
		private int GetIndexForValue(float value, float[] indexedValues)
		{
			for (int i = 0; i < indexedValues.Length; i++)
			{
				if (Mathf.Approximately(indexedValues[i], value))
				{
					return i;
				}
			}

			return -1;
		}

		private void SetGFXControls()
		{
			//Quality and resolution
			if (GetGFXControlsLevel() == 0)
			{
				return;
			}

			qualitySlider.value = QualitySettings.GetQualityLevel();

			if (GetGFXControlsLevel() < 2)
			{
				return;
			}

			fullscreenToggle.isOn = Screen.fullScreen;
			// Staged fullscreen starts equal to the live value, so the accept button starts
			// disabled unless the resolution differs.
			selectedFullscreen = Screen.fullScreen;
			SetResolutionSlider();
		}

		private void SetResolutionSlider()
		{
			//Get the current resolution set
			Resolution currentRes = GetCurrentResolution();

			//Get the proper slider value for this resolution
			for (int i = 0; i < Screen.resolutions.Length; i++)
			{
				// Matching uses only width and height, so the first mode of that size is chosen
				// whatever its refresh rate. If none matches, the slider keeps its old value.
				if (AreResolutionsEqual(Screen.resolutions[i], currentRes))
				{
					resolutionSlider.value = i;
					break;
				}
			}

			//Set the current resolution to the text (can't rely on onValueChanged)
			SelectResolution(currentRes);
		}

		/// <summary>
		/// In fullscreen the display mode is reported; windowed, the window's pixel size is used
		/// instead.
		/// </summary>
		private Resolution GetCurrentResolution()
		{
			if (Screen.fullScreen)
			{
				return Screen.currentResolution;
			}

			return new Resolution
			{
				width = Screen.width,
				height = Screen.height
			};
		}

		/// <summary>
		/// Stages the resolution, shows it as "WIDTHxHEIGHT" (for example "1920x1080") and
		/// re-evaluates the accept button.
		/// </summary>
		private void SelectResolution(Resolution res)
		{
			selectedResolution = res;
			resolutionText.text = res.width + "x" + res.height;
			UpdateAcceptResolutionButton();
		}

		private void UpdateAcceptResolutionButton()
		{
			// Enabled when either the staged size or the staged fullscreen flag differs from what
			// is live.
			resolutionButton.interactable = (!AreResolutionsEqual(selectedResolution, GetCurrentResolution()) || IsFullscreenDirty());
		}

		private bool AreResolutionsEqual(Resolution resA, Resolution resB)
		{
			return (resA.width == resB.width && resA.height == resB.height);
		}

		private bool IsFullscreenDirty()
		{
			return selectedFullscreen != Screen.fullScreen;
		}
		#endregion

		#region UI Callbacks
		public void SetMusicVolume(float volume)
		{
			if (!initialized)
			{
				return;
			}

			// Slider 0–10 is scaled to 0–1, so 5 becomes 0.5.
			MusicManager.Get().SetVolume(volume * 0.1f);

			//Make sure something's playing
			if (volume > 0 && !MusicManager.IsCurrentlyPlaying())
			{
				MusicManager.PlayMusic("Menu");
			}
		}


		public void SetSoundVolume(float volume)
		{
			if (!initialized)
			{
				return;
			}

			SoundManager.Get().SetVolume(volume * 0.1f);
		}

		public void SetHelpActive(bool isOn)
		{
			// Stored inverted: on is 0 and off is 1, matching how SetGameControls reads it back.
			PlayerPrefs.SetInt("helpDisabled", isOn ? 0 : 1);
		}

		public void SetWeatherActive(bool isOn)
		{
			PlayerPrefs.SetInt("combatWeatherDisabled", isOn ? 0 : 1);
		}

		public void SetTextSpeed(float value)
		{
			// Rounds the slider to an index and ignores positions outside the array. For example,
			// 3 → 0.25 → "50%".
			int index = Mathf.RoundToInt(value);

			if (index >= 0 && index < textSpeedValues.Length)
			{
				float textSpeed = textSpeedValues[index];
				PlayerPrefs.SetFloat("textRevealSpeed", textSpeed);

				textSpeedDetails.text = (textSpeed > 0) ? string.Format("{0}%", textSpeed * 200) : LocaStrings.instant;
			}
		}

		public void SetEnemyCardSpeed(float value)
		{
			// For example, index 0 → -1 shows "infinite", and index 3 → 1.0 shows "1.00 s".
			int index = Mathf.RoundToInt(value);

			if (index >= 0 && index < enemyCardSpeedValues.Length)
			{
				float enemyCardSpeed = enemyCardSpeedValues[index];
				PlayerPrefs.SetFloat("enemyCardSpeed", enemyCardSpeed);

				enemyCardSpeedDetails.text = (enemyCardSpeed > 0) ? string.Format("{0:0.00} s", enemyCardSpeed) : LocaStrings.infinite;
			}
		}

		public void SetTooltipDelay(float value)
		{
			int index = Mathf.RoundToInt(value);

			if (index >= 0 && index < tooltipDelayValues.Length)
			{
				float tooltipDelay = tooltipDelayValues[index];
				PlayerPrefs.SetFloat("tooltipDelay", tooltipDelay);
				// Besides saving, the delay is pushed straight to TooltipManager so it takes
				// effect without a restart.
				TooltipManager.Instance.DelayTime = tooltipDelay;

				tooltipDelayDetails.text = (tooltipDelay > 0) ? string.Format("{0:0.00} s", tooltipDelay) : LocaStrings.instant;
			}
		}

		public void ShiftLanguage(int offset)
		{
			// Wraps at both ends: with three codes, 2 + 1 → 0 and 0 - 1 → 2. An offset that
			// overshoots by more than one lands on the first or last entry rather than wrapping by
			// modulo.
			currentLanguageIndex += offset;

			if (currentLanguageIndex >= Config.availableISOCodes.Length)
			{
				currentLanguageIndex = 0;
			}
			else if (currentLanguageIndex < 0)
			{
				currentLanguageIndex = Config.availableISOCodes.Length - 1;
			}

			SetLanguage(Config.availableISOCodes[currentLanguageIndex]);
		}

		public void SetLanguage(string isocode)
		{
			// Skips the work when the language is already active.
			if (!initialized || isocode == Localizer.currentIsoCode)
			{
				return;
			}

			Localizer.ChangeLanguage(isocode);

			// Resources.FindObjectsOfTypeAll also returns inactive objects, so localized texts and
			// images on hidden screens are refreshed too.
			LocalizedTextMeshProUGUI[] textUpdateThings = Resources.FindObjectsOfTypeAll<LocalizedTextMeshProUGUI>();
			for (int i = 0; i < textUpdateThings.Length; ++i)
			{
				textUpdateThings[i].UpdateElement();
			}

			LocalizedUIImage[] imageUpdateThings = Resources.FindObjectsOfTypeAll<LocalizedUIImage>();
			for (int i = 0; i < imageUpdateThings.Length; ++i)
			{
				imageUpdateThings[i].UpdateElement();
			}

			DoLanguageTut(isocode);
		}

		private void DoLanguageTut(string isocode)
		{
			// Shows the "menu_translate" help at most once, and only when the language counts as
			// incomplete.
			if (IsLanguageIncomplete(isocode) && !TutorialManager.HasSeenTutorial("menu_translate"))
			{
				TutorialManager.ShowHelp("menu_translate", true);
			}
		}

		private bool IsLanguageIncomplete(string isocode)
		{
			// Reads the "LANGUAGE" string of whichever language Localizer has active; a "(" in it
			// marks the translation as incomplete.
			string thisIsoName = Localizer.Get("LANGUAGE", true);

			return thisIsoName.Contains("(");
		}

		/// <summary>
		/// Nothing is deleted here. Deletion happens only when the popup is confirmed and calls
		/// FinalDeleteSave.
		/// </summary>
		public void DeleteSave()
		{
			SimplePopup popup = controller.GetPopup();
			popup.SetHeader("DELETESAVEGAME_HEADER");
			popup.SetDescription("DELETESAVEGAME_CONFIRM");
			popup.SetButtonText(LocaStrings.accept, LocaStrings.back);
			popup.onPopupConfirmed += FinalDeleteSave;
			ScreenManager.TriggerShowOverlay(popup);
		}

		public void DeleteProgress()
		{
			SimplePopup popup = controller.GetPopup();
			popup.SetHeader("DELETEPROGRESS_HEADER");
			popup.SetDescription("DELETEPROGRESS_CONFIRM");
			popup.SetButtonText(LocaStrings.accept, LocaStrings.back);
			popup.onPopupConfirmed += FinalDeleteProgress;
			ScreenManager.TriggerShowOverlay(popup);
		}

		private void FinalDeleteSave()
		{
			// Removes the five run-related save files, then disables the button and refreshes the
			// main menu's resume button.
			SaveFileWriter.DeleteSave("journeyData", false, true);
			SaveFileWriter.DeleteSave("travelData", false, true);
			SaveFileWriter.DeleteSave("convoyData", false, true);
			SaveFileWriter.DeleteSave("conflict", false, true);
			SaveFileWriter.DeleteSave("eventData", false, true);

			deleteSaveButton.interactable = false;
			controller.mainMenuScreen.UpdateResumeGameButton();
		}

		private void FinalDeleteProgress()
		{
			// Deleting progress also deletes the current run's saves first.
			FinalDeleteSave();

			GameProgress.DeleteSave();
			deleteProgressButton.interactable = false;
			controller.mainMenuScreen.UpdateProgressButton();
		}

		public void SetQualitySetting(float quality)
		{
			// The float slider value is compared with the current integer level so that an
			// unchanged level does nothing.
			if (!initialized || QualitySettings.GetQualityLevel() == quality)
			{
				return;
			}

			QualitySettings.SetQualityLevel(Mathf.RoundToInt(quality));
			// The frame-rate cap follows the new quality level.
			SetTargetFPS();
		}

		public void SetFullscreen(bool isOn)
		{
			// Only stages the choice, and is skipped outside play mode.
			if(!initialized || !Application.isPlaying)
            {
				return;
            }

			selectedFullscreen = isOn;
			UpdateAcceptResolutionButton();
		}

		public void SetResolution(float value)
		{
			if (!initialized)
			{
				return;
			}

			// The rounded slider value indexes Screen.resolutions. This only stages the
			// resolution; AcceptResolution applies it.
			Resolution res = Screen.resolutions[Mathf.RoundToInt(value)];
			SelectResolution(res);
		}

		public void AcceptResolution()
		{
			if(!initialized)
            {
				return;
            }

			// Applies both staged values at once.
			Screen.SetResolution(selectedResolution.width, selectedResolution.height, selectedFullscreen);
		}

		public void ShowCredits()
		{
			controller.ShowCredits();
		}
		#endregion
	}
}
