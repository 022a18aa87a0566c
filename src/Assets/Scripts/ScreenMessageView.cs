/*
 * Shows short messages one at a time. ShowMessage queues each message, and a single DoShowMessage
 * coroutine takes them from the list: it slides the box in, waits for the message's duration or an
 * abort, slides it out, and repeats until the list is empty, then deactivates the object. Warning
 * and Unlock messages are inserted at the front of the list and Info messages are added at the
 * back; a new Warning also cuts the current message short. Any input, or ScreenManager changing
 * screens, aborts the message being shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NowhereProphet;

public class ScreenMessageView : MonoBehaviour {
	public enum MessagePosition {
		Center,
		Bottom
	}

	public enum MessageType {
		Info,
		Warning,
		Unlock
	}

	public RectTransform messageBox;
	public CanvasGroupFader messageFader;
	public TextMeshProUGUI messageText;
	public Image image;

	private class Message {
		public string text;
		public MessageType type;
		/// <summary>
		/// Seconds to stay after sliding in; zero or less means the message stays until it is
		/// aborted.
		/// </summary>
		public float duration;

		public Message(string text, MessageType type, float duration) {
			this.text = text;
			this.type = type;
			this.duration = duration;
		}
	}

	private List<Message> queuedMessages = new List<Message>();
	/// <summary>
	/// Non-null while DoShowMessage runs; ShowMessage checks it so that only one coroutine is ever
	/// started.
	/// </summary>
	private Message currentMessage = null;

	const float showMessageTime = 0.3f;
	const float hideMessageTime = 0.15f;

	/// <summary>
	/// The box slides in from 150 units to the left of its rest point and leaves 150 units to the
	/// right.
	/// </summary>
	readonly Vector2 inPos = new Vector2(-150f, 0f);
	readonly Vector2 outPos = new Vector2(150f, 0f);
	
	/// <summary>
	/// Set to end the current message early; it is cleared as each message starts.
	/// </summary>
	private bool abortMessage = false;

	public void Init() {
		gameObject.SetActive(false);
	}

	float GetDefaultDuration (string text){
		// Allows 0.08 s per character, so a 25-character text stays for 2 s.
		return text.Length * 0.08f;
	}

	/**
	 * Shows a message.
	 */
	public void ShowMessage(string text) {
		ShowMessage(text, MessageType.Info, GetDefaultDuration(text));
	}

	public void ShowMessage(string text, float duration) {
		ShowMessage(text, MessageType.Info, duration);
	}

	public void ShowMessage(string text, MessageType type) {
		ShowMessage(text, type, GetDefaultDuration(text));
	}

	public void ShowMessage(string text, MessageType type, float duration) {
		// Only the message on screen is compared, so a repeat of one still waiting in the list is
		// added again.
		if(currentMessage != null && currentMessage.text == text) return;
		// if its an important unlock instantly show the message else queue it
		if (type == MessageType.Unlock) {
			// A duration of -1 keeps an unlock message up until it is aborted.
			queuedMessages.Insert(0, new Message(text, type, -1));
		} else if(type == MessageType.Warning) {
			queuedMessages.Insert(0, new Message(text, type, duration));
		} else {			
			queuedMessages.Add(new Message(text, type, duration));
		}
		// The coroutine is started only when none is running; otherwise the running loop picks up
		// the new entry.
		if(currentMessage == null) {
			gameObject.SetActive(true);
			messageFader.SetAlpha(0f);
			StartCoroutine(DoShowMessage());
		}
		else if (type == MessageType.Warning) {
			// A warning that arrives mid-message ends the current message early.
			abortMessage = true;
		}

		// move message
		PositionMessage(MessagePosition.Center);
	}

	void PositionMessage (MessagePosition position) {
		var rt = transform as RectTransform;

		// Bottom anchors the view to the parent's bottom center, 100 units up; Center anchors it
		// to the parent's center.
		if (position == MessagePosition.Bottom){
			rt.pivot = new Vector2(0.5f, 0f);
			rt.anchorMax = new Vector2(0.5f, 0f);
			rt.anchorMin = new Vector2(0.5f, 0f);
			rt.anchoredPosition = new Vector2(0f, 100f);
		} else {
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.anchorMax = new Vector2(0.5f, 0.5f);
			rt.anchorMin = new Vector2(0.5f, 0.5f);
			rt.anchoredPosition = new Vector2(0f, 0f);
		}
	}

	IEnumerator DoShowMessage() {
		float currentTime = 0;
		while(queuedMessages.Count > 0) {
			// Reset for each message, so an abort of the previous message doesn't skip this one.
			abortMessage = false;
			currentTime = 0;
			currentMessage = queuedMessages.Pop();
			ShowMessageBox(currentMessage);
			// The duration starts counting only after the slide-in has finished.
			yield return new WaitForSeconds(showMessageTime);

			// loop until the duration is reached or somebody aborts the message
			if (currentMessage.duration > 0) {
				// Counts scaled deltaTime, so a time scale of zero holds the message on screen
				// until it is aborted.
				while(currentTime < currentMessage.duration && !abortMessage) {
					currentTime += Time.deltaTime;
					yield return null;
				}
			} else {
				// Unlock messages, and any duration of zero or less, stay until aborted.
				while(!abortMessage) {
					yield return null;
				}
			}

			HideMessageBox();
			// wait for the box to move off the screen
			yield return new WaitForSeconds(hideMessageTime);
		}
		// Cleared only after the list is empty, so ShowMessage calls made in the meantime just add
		// to the list.
		currentMessage = null;
		gameObject.SetActive(false);
	}

	void ShowMessageBox(Message msg) {
		messageText.text = msg.text;
		messageFader.Show(false);

		StartCoroutine(DoMove(inPos, Vector2.zero, Easing.Type.OUT_EXPO, showMessageTime));
		
		var sfx = GetSFXName(msg);
		SoundManager.PlaySfx(sfx);

		// Info messages show no image; Unlock and Warning messages tint it with their config
		// colors.
		if (msg.type == MessageType.Info) {
			image.gameObject.SetActive(false);
		} else {
			image.gameObject.SetActive(true);
			if (msg.type == MessageType.Unlock) {
				image.color = Config.positiveColor;
			} else if (msg.type == MessageType.Warning) {
				image.color = Config.warningColor;
			} else {
				image.color = Config.rewardColor;
			}
		}
	}

	string GetSFXName(Message msg) {
		switch (msg.type) {
			case MessageType.Info: return null;
			case MessageType.Warning: return "MessageErrorShow";
			case MessageType.Unlock: return "MessageUnlockShow";
			default: return null;
		}
	}

	void HideMessageBox() {
		SoundManager.PlaySfx("MessageHide");
		StartCoroutine(DoMove(Vector2.zero, outPos, Easing.Type.OUT_EXPO, hideMessageTime));
		messageFader.Hide(false);
	}
		
	void Update() {
		// abort immediately (could also skip, but would mean unnecessary work).
		if(InputHelper.AnyInputDown) AbortMessage();
	}

	public void AbortMessage() {
		// Has an effect only while a message is running.
		if(currentMessage != null) abortMessage = true;
	}

	IEnumerator DoMove(Vector2 startPos, Vector2 targetPos, Easing.Type easing, float duration) {
		if (messageBox == null) yield break;
		float time = 0f;
		Easing ease = Easing.Get();
		// The tween takes the start position and the change, not the start and end positions.
		var posDelta = targetPos - startPos;
		messageBox.anchoredPosition = startPos;
		while (time < duration) {
			time += Time.deltaTime;
			messageBox.anchoredPosition = ease.VectorTween(easing, time, startPos, posDelta, duration);
			yield return null;
		}
		// Snaps to the exact target, because the loop ends at whatever time the last frame
		// reached.
		messageBox.anchoredPosition = targetPos;
	}
}
