/*
 * Drives the music and sound managers through EngineHost frames and checks the AudioSource and
 * mixer state they leave behind. Each fact calls the static managers, runs frames so their fades
 * can progress, then reads the AudioSource on the manager's object or a mixer float through
 * MixerValue. The third fact reaches the pause menu's private volume controls by reflection, so it
 * depends on the scenes that Program.RegisterScenes adds and on that field's name.
 */
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    public class AudioTests : EngineTestBase
    {
        /// <summary>
        /// Fails the test if the mixer has no parameter by that name, so a returned value is always
        /// one the mixer actually reported.
        /// </summary>
        static float MixerValue(AudioManager manager, string name)
        {
            Assert.True(manager.masterMixer.GetFloat(name, out var value));
            return value;
        }

        [Fact]
        public void MusicFadesInStopsAndSwitchesTracks()
        {
            MusicManager.PlayMusic("Menu");
            var source = MusicManager.Get().GetComponent<AudioSource>();
            // 61 frames must be enough for the fade-in to reach full volume, as the volume
            // assertion below requires.
            EngineHost.RunFrames(61);
            Assert.Equal("Menu", source.clip.name);
            Assert.True(source.isPlaying);
            Assert.Equal(1f, source.volume);

            MusicManager.PlayMusic(Config.GetTravelMapMusicName());
            // After 30 frames the old clip is still loaded and fading out, and after 40 more the
            // new clip has taken over, so the swap must happen between frames 30 and 70 of the
            // change.
            EngineHost.RunFrames(30);
            Assert.Equal("Menu", source.clip.name);
            Assert.True(source.volume < 1f);
            EngineHost.RunFrames(40);
            Assert.Equal("Map1", source.clip.name);
            Assert.True(source.isPlaying);

            // An unknown track name leaves the current clip in place; after StopMusic and 70
            // frames the source has stopped but still holds Map1.
            MusicManager.PlayMusic("NoSuchTrack");
            MusicManager.StopMusic();
            EngineHost.RunFrames(70);
            Assert.False(source.isPlaying);
            Assert.Equal("Map1", source.clip.name);
        }

        [Fact]
        public void SfxPlaysTheConfiguredClipAndNothingForAnUnknownName()
        {
            // An unknown sound name must not add any AudioSource to the sound manager's object.
            SoundManager.PlaySfx("NoSuchSound");
            Assert.Null(SoundManager.Get().GetComponent<AudioSource>());

            SoundManager.PlaySfx("UIClickPositive");
            var speaker = SoundManager.Get().GetComponent<AudioSource>();
            Assert.Equal("UIClickPositive", speaker.clip.name);
            // The test expects 0.8 as the volume of this configured clip.
            Assert.Equal(0.8f, speaker.volume);
        }

        // Job: the pause menu's volume sliders, as the host's scenes hold them.
        [Fact]
        public void VolumesFromThePauseMenuReachTheMixerAndAreKept()
        {
            Program.RegisterScenes();
            // In Unity a LoadScene call completes on the next frame, so one frame is run before
            // ScreenManager.Instance is read.
            SceneManager.LoadScene(1);
            EngineHost.RunFrames(1);
            PauseMenu pause = ScreenManager.Instance.pauseMenu;
            pause.ShowPause(); // the pause key
            // audioControls is private, so it is read by reflection; if the field is renamed,
            // GetField returns null and the GetValue call throws a NullReferenceException.
            var controls = (AudioControls)typeof(PauseMenu).GetField("audioControls", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pause);
            // Mixer values are in decibels: the default linear volume 0.7 becomes 20·log10(0.7) ≈
            // -3.10 dB, which is compared to three decimal places.
            Assert.Equal(20f * Mathf.Log10(0.7f), MixerValue(SoundManager.Get(), "volumeSound"), 3);

            // Slider value 5 reaches the mixer as linear 0.5, which is 20·log10(0.5) ≈ -6.02 dB,
            // and PlayerPrefs stores 0.5. Music at 0 is set to -80 dB rather than the negative
            // infinity that 20·log10(0) would give.
            controls.SetSoundVolume(5f);
            controls.SetMusicVolume(0f);
            Assert.Equal(20f * Mathf.Log10(0.5f), MixerValue(SoundManager.Get(), "volumeSound"), 3);
            Assert.Equal(-80f, MixerValue(MusicManager.Get(), "volumeMusic"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("volumeSound"));

            // With music volume at 0, a PlayMusic request does not start playback even after five
            // frames.
            MusicManager.PlayMusic("Menu");
            EngineHost.RunFrames(5);
            Assert.False(MusicManager.IsCurrentlyPlaying());
            // With sound volume at 0, PlaySfx adds no AudioSource at all.
            controls.SetSoundVolume(0f);
            SoundManager.PlaySfx("UIClickPositive");
            Assert.Null(SoundManager.Get().GetComponent<AudioSource>());
        }
    }
}
