using UnityEngine;
using UnityEngine.UI;

// A bar filled to a share of its length (a filled Image).
public class FillableBarView : MonoBehaviour
{
    [SerializeField] private Image fillImage;

    public void SetBar(float current, float max)
    {
        SetBar(max > 0 ? current / max : 0f);
    }

    public void SetBar(float fill)
    {
        fillImage.fillAmount = Mathf.Clamp01(fill);
    }
}
