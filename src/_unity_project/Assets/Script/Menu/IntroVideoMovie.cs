/*
 * Shows one intro clip, either from a VideoPlayer clip on the same object or from a fallback
 * texture in a RawImage when no clip is assigned. Play runs a coroutine that fades in, holds for
 * the rest of the length, fades out and deactivates the object. Skip cuts only the hold short.
 * Init must run before Play because it looks up both components.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Collections;

namespace NowhereProphet.Views
{
	public class IntroVideoMovie : MonoBehaviour
	{
		VideoPlayer video;

		[Header( "Fallback" )]
		public Texture fallbackTexture;

		RawImage img;

		bool useVideo;
		bool isPlaying;
		bool skip;

		float targetVolume;

		[Header( "Audio" )]
		public float audioVolume = 1f;

		[Header( "Fade" )]
		public float fadeIn  = 0.3f;
		public float fadeOut = 0.3f;

		public float fallbackDuration = 4f;

		public void Init( float volume )
		{
			img   = GetComponent<RawImage>();
			video = GetComponent<VideoPlayer>();

			useVideo = video != null && video.clip != null;

			if( !useVideo )
			{
				img.texture = fallbackTexture;
			}
			else
			{
				// Example: a saved volume of 0.8 and audioVolume 0.5 give 0.4 at full visibility.
				targetVolume = volume * audioVolume;
			}

			gameObject.SetActive( false );
		}

		public void Play()
		{
			gameObject.SetActive( true );
			// The RawImage is enabled only for the fallback; a video is drawn through the camera
			// alpha instead.
			img.enabled = !useVideo;

			isPlaying = true;
			skip = false;
			SetVisibility( 0 );

			if( useVideo )
				video.Play();

			StopAllCoroutines();
			StartCoroutine( ShowMovie() );
		}

		void Stop()
		{
			if( useVideo )
				video.Stop();

			gameObject.SetActive( false );
			isPlaying = false;
		}

		IEnumerator ShowMovie()
		{
			if( fadeIn > 0 )
			{
				float time     = 0;
				float duration = fadeIn;

				while( time < duration )
				{
					time += Time.deltaTime;
					SetVisibility(  time / duration );
					yield return null;
				}
			}

			// The last step of the fade loop can overshoot 1, so full visibility is set exactly
			// here.
			SetVisibility( 1f );

			// The fades count toward the length; e.g. the 4 s fallback with two 0.3 s fades holds
			// for 3.4 s.
			float timeleft = GetDuration() - fadeIn - fadeOut;

			while( !skip && timeleft > 0 )
			{
				timeleft -= Time.deltaTime;
				yield return null;
			}

			if( fadeOut > 0 )
			{
				float time     = 0;
				float duration = fadeOut;

				while( time < duration )
				{
					time += Time.deltaTime;
					SetVisibility( 1f - ( time / duration ) );
					yield return null;
				}
			}

			SetVisibility( 0 );
			Stop();
		}

		void SetVisibility( float visibility  )
		{
			if( useVideo )
			{
				// Audio volume is scaled by visibility, so the sound fades together with the
				// picture.
				video.targetCameraAlpha = visibility;
				if( video.canSetDirectAudioVolume )
				{
					for( ushort i = 0; i < video.audioTrackCount; i++ )
					{
						video.SetDirectAudioVolume( i, visibility * targetVolume );
					}
				}
			}
			else
			{
				img.canvasRenderer.SetAlpha( visibility );
			}
		}

		float GetDuration()
		{
			if( useVideo )
				return ( float )( ( double )video.clip.frameCount / video.clip.frameRate );

			return fallbackDuration;
		}

		public bool IsPlaying() { return isPlaying; }
		public bool CanSkip() { return !skip && isPlaying; }

		public void Skip()
		{
			skip = true;
		}
	}
}
