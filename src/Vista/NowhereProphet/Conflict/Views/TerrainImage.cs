/*
 * Shows the conflict background for a terrain type, using a sprite chosen per type and tinted by
 * SetColor. It also plays a particle effect where the background is clicked. Any terrain type
 * without its own case falls back to the savannah sprite.
 */
using NowhereProphet.Travel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {

  public class TerrainImage : MonoBehaviour {

    [SerializeField] private Image image;

    [Header("Terrain Images")]
    [SerializeField] private Sprite savannah;
    [SerializeField] private Sprite desert;
    [SerializeField] private Sprite mountains;
    [SerializeField] private Sprite swamp;
    [SerializeField] private Sprite urban;
    [SerializeField] private Sprite crypt;

    [Header("Click FX")]
    [SerializeField] private ParticleSystem clickFX;

    public void SetImage(TerrainType terrainType) {
      image.sprite = GetTerrainSprite(terrainType);
    }

    public void SetColor(Color color) {
      image.color = color;
    }

    private Sprite GetTerrainSprite(TerrainType terrainType) {
      switch(terrainType) {
        case TerrainType.Desert:
          return desert;
        case TerrainType.Mountains:
          return mountains;
        case TerrainType.Swamp:
          return swamp;
        case TerrainType.Urban:
          return urban;
        case TerrainType.Crypt:
          return crypt;
        default:
          return savannah;
      }
    }

    public void ShowBGClickFX(PointerEventData eventData) {
      Vector3 worldPos;
      // Turns the screen click into a world point on the image's plane, using the camera that
      // pressed; if no point is found, no effect plays.
      if(!RectTransformUtility.ScreenPointToWorldPointInRectangle(image.rectTransform, eventData.position, eventData.pressEventCamera, out worldPos)) {
        return;
      }

      clickFX.transform.position = worldPos;
      // The object is activated before Play, since a particle system on an inactive object does
      // not play.
      clickFX.gameObject.SetActive(true);
      clickFX.Play();
    }
  }
}
