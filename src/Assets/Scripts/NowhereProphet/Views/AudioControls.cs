/*
 * Two sliders show and set the sound and music volumes on a tenfold scale: a stored volume of 0.7
 * shows as 7, and moving a slider to 7 stores 0.7. Slider changes are ignored until Init has run.
 */
namespace NowhereProphet.Views
{
    using UnityEngine;
    using UnityEngine.UI;

    public class AudioControls : MonoBehaviour
    {
        [SerializeField] private Slider soundVolumeSlider;
        [SerializeField] private Slider musicVolumeSlider;

        private bool initialized;

        private void Awake()
        {
            soundVolumeSlider.onValueChanged.AddListener(SetSoundVolume);
            musicVolumeSlider.onValueChanged.AddListener(SetMusicVolume);
        }

        public void Init()
        {
            // Clearing the flag first keeps the value writes below from firing SetSoundVolume and
            // SetMusicVolume, which would write the same volumes straight back to the managers.
            initialized = false;
            soundVolumeSlider.value = SoundManager.Get().GetVolume() * 10;
            musicVolumeSlider.value = MusicManager.Get().GetVolume() * 10;
            initialized = true;
        }

        public void SetSoundVolume(float volume)
        {
            if (!initialized)
                return;

            SoundManager.Get().SetVolume(volume * 0.1f);
        }

        public void SetMusicVolume(float volume)
        {
            if (!initialized)
                return;

            MusicManager.Get().SetVolume(volume * 0.1f);
        }
    }
}
