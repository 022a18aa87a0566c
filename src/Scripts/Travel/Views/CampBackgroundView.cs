/*
 * Draws the camp screen backdrop. The instance that calls Init registers itself, and the static
 * Hide, Show and EnablePivot calls act on it; they do nothing before Init or after it is
 * destroyed. SetCampBackground takes the background sprite from the node's location asset when
 * there is one, and otherwise from terrain and convoy size. It then places up to two randomly
 * chosen character sprites in the foreground. The last node guid is remembered, so repeat calls
 * for the same node keep the current picture instead of re-rolling it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views {
	public class CampBackgroundView : MonoBehaviour {
		static CampBackgroundView _instance;

		[Header("Objects")]
		[SerializeField] GameObject bgCanvas;
		[SerializeField] GameObject fgCanvas;
		[SerializeField] Image background;
		[SerializeField] SubtlePivotShift backgroundPivot;
		[SerializeField] Image[] foregrounds;
		[SerializeField] GameObject blur;
		[Header("BG Settings")]
		[SerializeField] Color darkenColor;
		[SerializeField] Sprite campImage;
		[SerializeField] Sprite campImage2;
		[SerializeField] Sprite campImage3;
		[SerializeField] Sprite campImageCrypt;
		[Header("FG Settings")]
		[SerializeField] List<Sprite> charImage;

		/// <summary>
		/// Guid of the node last drawn, or null when the no-node picture was drawn. Because it
		/// starts as an empty string, the first call with a null node still draws once.
		/// </summary>
		string lastShownNode = string.Empty;

		public void Init() {
			_instance = this;
			gameObject.SetActive(false);
			blur.gameObject.SetActive(false);
		}
		void OnDestroy() {
			_instance = null;
		}

		public static void Hide() {
			if (_instance != null) { _instance.gameObject.SetActive(false); }
		}
		public static void EnablePivot(bool state) {
			if (_instance == null) { return; }
			_instance.backgroundPivot.enabled = state;
		}
		public static void Show(bool isDarkened = false) {
			if (_instance == null) { return;  }
			_instance.ShowBackground(isDarkened);
		}
		void ShowBackground(bool isDarkened) {
			gameObject.SetActive(true);
			// Darkening tints the background with darkenColor and switches the blur on. The
			// default call restores white, which leaves the sprite untinted.
			background.color = (isDarkened) ? darkenColor : Color.white;
			blur.gameObject.SetActive(isDarkened);
		}
		public void SetCampBackground(RouteNode currentNode, int followers) {
			if (_instance == null) {
				return;
			}
			_instance.SetBackAndForeground(currentNode, followers);
		}

		void SetBackAndForeground(RouteNode currentNode, int followers) {
			// A second request for the same node, or a second null node, returns early, so the
			// random foreground stays put while the player remains at one node.
			if(currentNode == null) {
				if(lastShownNode == null) {
					return;
				}
				lastShownNode = null;
			} else {
				if (lastShownNode == currentNode.guid) {
					return;
				}
				lastShownNode = currentNode.guid;
			}

			if(currentNode != null && currentNode.HasLocation()) {
				ShowLocationImage(currentNode.location.linkedData.Asset.background);
			} else {
				// The camp image uses the convoy's own follower count, not the followers argument;
				// that argument only drives the foreground.
				ShowCampImage(GetTerrainType(currentNode), ConvoyHolder.Instance.FollowerCount);
			}
			SetRandomForeground(followers);
		}
		TerrainType GetTerrainType(RouteNode currentNode) {
			return (currentNode != null) ? currentNode.terrainType : TerrainType.Savannah;
		}
		void ShowLocationImage(Sprite image) {
			background.sprite = image;
		}

		void ShowCampImage(TerrainType terrainType, int followers) {
			ShowLocationImage(GetCampImage(terrainType, followers));
		}

		/// <summary>
		/// Crypt terrain wins over follower count. Otherwise the thresholds are 20 and 100: 19
		/// followers give campImage, 20 to 99 give campImage2, and 100 or more give campImage3.
		/// </summary>
		Sprite GetCampImage(TerrainType terrainType, int followers) {
			if(terrainType == TerrainType.Crypt) {
				return campImageCrypt;
			}

			if(followers < 20) {
				return campImage;
			} else if(followers < 100) {
				return campImage2;
			} else {
				return campImage3;
			}
		}

		enum FGPosition {
			None = 0,
			Left = 1,
			Right = 2
		}

		/// <summary>
		/// GetFGPositions always returns two slots, so foregrounds needs at least two images. Slot
		/// i drives foregrounds[i], and a None slot hides its image.
		/// </summary>
		void SetRandomForeground(int followers, bool allowLeft = true, bool allowRight = true) {
			FGPosition[] fgPositions = GetFGPositions(followers, allowLeft, allowRight);
			List<Sprite> sprites = charImage.GetRandomPicks(fgPositions.Length);
			for(int i=0; i < fgPositions.Length; ++i) {
				SetFGPosition(foregrounds[i], fgPositions[i]);
				SetFGSprite(foregrounds[i], fgPositions[i], sprites[i]);
			}
		}
		int GetNumForegroundChars(int followers, bool allowLeft, bool allowRight) {
			if(!allowLeft && !allowRight) {
				return 0;
			}
			if(!allowLeft || !allowRight || followers < 50f) {
				return 1;
			}
			return 2;
		}

		FGPosition[] GetFGPositions(int followers, bool allowLeft, bool allowRight) {
			// Two characters appear only above 50 followers with both sides allowed, and a coin
			// flip decides which image goes left. With one side allowed, the single character
			// lands in slot 0 or 1 at random and the other slot is None.
			if(allowLeft && allowRight && followers > 50f) {
				if(Random.value <= 0.5f) {
					return new FGPosition[] { FGPosition.Left, FGPosition.Right };
				}
				return new FGPosition[] { FGPosition.Right, FGPosition.Left };
			} else if(allowLeft) {
				if (Random.value <= 0.5f) {
					return new FGPosition[] { FGPosition.Left, FGPosition.None };
				}
				return new FGPosition[] { FGPosition.None, FGPosition.Left };
			} else if(allowRight) {
				if (Random.value <= 0.5f) {
					return new FGPosition[] { FGPosition.Right, FGPosition.None };
				}
				return new FGPosition[] { FGPosition.None, FGPosition.Right };
			} else {
				return new FGPosition[2];
			}
		}

		void SetFGPosition(Image image, FGPosition positions) {
			image.gameObject.SetActive(positions != FGPosition.None);
			if(positions == FGPosition.Left) {
				SetForegroundAnchor(image.rectTransform, GetAnchorLeft());
			} else if (positions == FGPosition.Right) {
				SetForegroundAnchor(image.rectTransform, GetAnchorRight());
			}
		}

		float GetAnchorLeft() {
			return 0.2f + (Random.value * 0.2f);
		}
		float GetAnchorRight() {
			return 0.6f + (Random.value * 0.2f);
		}
		/// <summary>
		/// Pins both horizontal anchors to one x and keeps the vertical anchors. Figures right of
		/// centre keep a positive x scale and all others are mirrored. For example, a left anchor
		/// of 0.3 (Random.value 0.5) gives scale -|x|.
		/// </summary>
		void SetForegroundAnchor(RectTransform rectTrans, float anchor) {
			float scale = Mathf.Abs(rectTrans.localScale.x);
			rectTrans.anchorMin = new Vector2(anchor, rectTrans.anchorMin.y);
			rectTrans.anchorMax = new Vector2(anchor, rectTrans.anchorMax.y);
			rectTrans.localScale = new Vector3((anchor > 0.5f) ? scale : -scale, rectTrans.localScale.y, rectTrans.localScale.z);
		}

		void SetFGSprite(Image image, FGPosition positions, Sprite sprite) {
			if(positions != FGPosition.None) {
				image.sprite = sprite;
			}
		}
	}
}
