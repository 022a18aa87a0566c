/*
 * Shows a popup that steps through a list of tutorial topics, each loaded by name and made of
 * points shown one at a time. While it is shown, Time.timeScale is held at 0, and it is restored
 * when hiding starts. Accept, a pointer click or NextPoint advance through the points and topics
 * and close the popup after the last one, while Cancel closes it at once. SetContent must run
 * first, because every step reads topicNames.
 */
using System.Collections;
using Nortevik.Localization;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Menu;
using NowhereProphet.Progress;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Help
{
	public class HelpTutorialPopup : AbstractOverlayController, IPointerClickHandler, IInputResponder
	{
		[Header("Animation")]
		[SerializeField]
		private Animator animator = null;
		[SerializeField]
		private string clipHide = null;
		[SerializeField]
		private string clipNext = null;
		private const string showAnimTrigger = "Show";
		
		[SerializeField]
		private float durationShow = 0.4f;
		[SerializeField]
		private float durationNext = 0.1f;
		[SerializeField]
		private float durationHide = 0.2f;

		[Header("Display")]
		[SerializeField]
		private RectTransform holder = null;
		[SerializeField]
		private TextMeshProUGUI header = null;
		[SerializeField]
		private TextMeshProUGUI text = null;
		[SerializeField]
		private Image image = null;
		[SerializeField]
		private Image nextButton = null;
		[SerializeField]
		private Sprite lastPageSprite = null;
		[SerializeField]
		private Image marker = null;
		[SerializeField]
		private Animator markerAnim = null;

		[Header("Face")]
		[SerializeField]
		private Image face = null;
		[SerializeField]
		private Sprite faceInstruction = null;
		[SerializeField]
		private Sprite faceImportant = null;
		[SerializeField]
		private Sprite faceHappy = null;
		[SerializeField]
		private Sprite faceScared = null;
		[SerializeField]
		private Sprite faceFighty = null;

		/// <summary>
		/// Saved in OnShown so that hiding restores whatever time scale was active before the popup
		/// paused the game.
		/// </summary>
		private float lastTimescale;
		private bool canSkip = true;
		private Vector4 marginWithImage = new Vector4(200, 0, 0, 0);
		private Vector4 marginNoImage = Vector4.zero;

		private string[] topicNames;
		private TutorialTopic topic;
		private int currentTopic = 0;
		private int currentPoint = 0;

		public override bool IsPopup => true;

		public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
		{
			SoundManager.PlaySfx("TutorialShow");

			// WaitForSeconds uses scaled time; this still completes because the time scale is only
			// set to 0 later, in OnShown.
			yield return new WaitForSeconds(durationShow);
		}

		public override void OnShown(ScreenParams screenParams)
		{
			lastTimescale = Time.timeScale;
			Time.timeScale = 0;
			base.OnShown(screenParams);
		}

		public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams)
		{
			SoundManager.PlaySfx("TutorialHide");
			animator.SetTrigger(clipHide);
			// The time scale is restored before the scaled wait below; while it is still 0, that
			// WaitForSeconds would not finish.
			Time.timeScale = lastTimescale;

			yield return new WaitForSeconds(durationHide);
		}

		public override void OnHidden(ScreenParams screenParams)
		{
			base.OnHidden(screenParams);
			TutorialManager.SetTutorialWindowClosed();
		}

		/// <summary>
		/// Starts over at the first topic and shows its first point; names needs at least one
		/// entry, since index 0 is read at once.
		/// </summary>
		public void SetContent(string[] names)
		{
			currentTopic = 0;
			topicNames = names;
			SetCurrentTopic();
			UpdateVisuals();
		}

		/// <summary>
		/// Appends topics after the current list without moving the current position; e.g. 2 queued
		/// plus 1 new gives 3. The next button sprite is only refreshed on the next UpdateVisuals.
		/// </summary>
		public void AddContent(string[] names)
		{
			string[] newTopics = new string[topicNames.Length + names.Length];
			for (int i = 0; i < topicNames.Length; i++)
			{
				newTopics[i] = topicNames[i];
			}
			for (int i = 0; i < names.Length; i++)
			{
				newTopics[topicNames.Length + i] = names[i];
			}
			topicNames = newTopics;
		}

		/// <summary>
		/// Restarts at the first point and marks the topic as seen even when GetTopic returns null;
		/// UpdatePosition, UpdateVisuals and DoPageTransition handle that null by skipping or
		/// closing.
		/// </summary>
		private void SetCurrentTopic()
		{
			string topicName = topicNames[currentTopic];
			currentPoint = 0;
			topic = TutorialTopic.GetTopic(topicName);
			UpdatePosition();
			TutorialManager.SetTutorialAsSeen(topicName);
		}

		private void UpdatePosition()
		{
			if (topic == null)
			{
				return;
			}

			// X = 0.5 is centered
			// Y = 0 is bottom
			// Y = 1 is top
			Vector2 posVec = GetPosVector(topic.displayPos);
			// Anchors and pivot share one vector, so the holder is pinned to that point of its
			// parent; e.g. Top gives (0.5, 1) and the box hangs from the top edge's centre.
			holder.anchorMax = posVec;
			holder.anchorMin = posVec;
			holder.pivot = posVec;
		}

		private Vector2 GetPosVector(TutorialTopic.Position pos)
		{
			switch (pos)
			{
				case TutorialTopic.Position.Top:
					return new Vector2(0.5f, 1f);

				case TutorialTopic.Position.Middle:
					return new Vector2(0.5f, 0.5f);

				default:
				case TutorialTopic.Position.Bottom:
					return new Vector2(0.5f, 0f);
			}
		}

		private void UpdateVisuals()
		{
			if (topic == null)
			{
				return;
			}
			TutorialTopic.TutorialPoint point = topic.points[currentPoint];
			text.text = Localizer.Get(point.description);
			image.sprite = point.image;
			image.gameObject.SetActive(point.image != null);
			text.margin = point.image != null ? marginWithImage : marginNoImage;
			// The last-page sprite shows only when no point and no topic follow. E.g. for point 2
			// of 3 in topic 0 of 2, 3 < 3 fails but 1 < 2 holds, so the override stays null.
			nextButton.overrideSprite = currentPoint + 1 < topic.points.Length || currentTopic + 1 < topicNames.Length ? null : lastPageSprite;

			face.overrideSprite = GetFaceSprite(point.faceFrame);

			if (point.hasMarker)
			{
				ShowMarker(point.markerAnchor, point.markerOffset, point.markerSize);
			}
			else
			{
				HideMarker();
			}
		}

		private Sprite GetFaceSprite(TutorialTopic.TutorialPoint.FaceAnim faceFrame)
		{
			switch (faceFrame)
			{
				case TutorialTopic.TutorialPoint.FaceAnim.Instruction:
					return faceInstruction;

				case TutorialTopic.TutorialPoint.FaceAnim.Important:
					return faceImportant;

				case TutorialTopic.TutorialPoint.FaceAnim.Happy:
					return faceHappy;

				case TutorialTopic.TutorialPoint.FaceAnim.Scared:
					return faceScared;

				case TutorialTopic.TutorialPoint.FaceAnim.Fighty:
					return faceFighty;

				// A null override makes the Image fall back to its own sprite.
				case TutorialTopic.TutorialPoint.FaceAnim.Information:
				default:
					return null;
			}
		}

		private void HideMarker()
		{
			marker.transform.gameObject.SetActive(false);
		}

		private void ShowMarker(Vector2 anchor, Vector2 offset, Vector2 size)
		{
			SoundManager.PlaySfx("TutorialMarker");
			marker.transform.gameObject.SetActive(true);
			marker.rectTransform.anchorMin = anchor;
			marker.rectTransform.anchorMax = anchor;
			marker.rectTransform.anchoredPosition = offset;
			marker.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
			marker.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

			markerAnim.SetTrigger(showAnimTrigger);
		}

		private void OnEnable()
		{
			InputHelper.RegisterResponder(this, InputHelper.Button.None);
		}
		private void OnDisable()
		{
			InputHelper.DeRegisterResponder(this);
		}

		/// <summary>
		/// When both flags are set, Accept wins over Cancel.
		/// </summary>
		public void ButtonEvent(InputHelper.Button buttons)
		{
			if (!canSkip)
			{
				return;
			}

			if (buttons.HasFlag(InputHelper.Button.Accept))
			{
				NextPoint();
			}
			else if (buttons.HasFlag(InputHelper.Button.Cancel))
			{
				ClosePopup();
			}
		}

		/// <summary>
		/// If the point index runs past the topic's points, or the topic is null, the next topic is
		/// loaded; after the last topic the popup closes.
		/// </summary>
		public void NextPoint()
		{
			currentPoint++;

			if (topic != null && currentPoint < topic.points.Length)
			{
				SoundManager.PlaySfx("UIClickPositive");
				DoPageTransition();
			}
			else
			{
				currentTopic++;

				if (currentTopic < topicNames.Length)
				{
					SoundManager.PlaySfx("UIClickPositive");
					SetCurrentTopic();
					DoPageTransition();
				}
				else
				{
					ClosePopup();
				}
			}
		}

		private void DoPageTransition()
		{
			EventSystem.current.SetSelectedGameObject(null);
			if (topic != null)
			{
				StartCoroutine(ShowNext());
			}
			else
			{
				ClosePopup();
			}
		}

		/// <summary>
		/// The visuals switch at once while the animation plays. The wait must use real time
		/// because Time.timeScale is 0 while the popup is shown, so a scaled wait would never end.
		/// </summary>
		private IEnumerator ShowNext()
		{
			canSkip = false;
			animator.SetTrigger(clipNext);
			UpdateVisuals();

			yield return new WaitForSecondsRealtime(durationNext);
			canSkip = true;
		}

		public void ClosePopup()
		{
			ScreenManager.TriggerRemoveTopOverlay();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (canSkip)
			{
				NextPoint();
			}
		}
	}
}
