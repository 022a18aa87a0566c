/*
 * Colors an outline Image from three flags with fixed priority: active, then hovered, then
 * not-hoverable (disabled color), then default. Color changes cross-fade in unscaled time, so they
 * still run while PauseMenu has timeScale at 0. A color with zero alpha counts as invisible.
 * Hiding waits in a coroutine for the fade, then disables the image and deactivates its
 * GameObject. The flag setters act only on a real change. TriggerAlert separately shrinks this
 * transform from an enlarged scale back to one.
 */
namespace NowhereProphet.Views
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class SimpleOutline : MonoBehaviour
    {
        /// <summary>
        /// Falls back to an Image on the same object in Awake when not assigned.
        /// </summary>
        [SerializeField] private Image image;
        protected bool isActive;
        protected bool isBeingHovered;
        /// <summary>
        /// Pending delayed hide. While set, Hide does nothing; FadeToColor cancels it before
        /// applying a new color.
        /// </summary>
        protected Coroutine hideCoroutine;

        [SerializeField] private Color defaultColor = Config.positiveColor;
        [SerializeField] private Color disabledColor = Color.grey;
        [SerializeField] private Color hoveredColor = Config.focusedColor;
        [SerializeField] private Color activeColor = Config.xpColor;
        /// <summary>
        /// Used both as the cross-fade length and as the delay before a hidden image is
        /// deactivated.
        /// </summary>
        protected float fadeDuration = 0.1f;
        protected bool isHoverable = true;

        [Header("Trigger Anim")]
        [SerializeField] float triggerDuration = 0.25f;
        [SerializeField] Vector3 animStartSize = new Vector3(1.5f, 1.5f, 1.5f);

        private void Awake()
        {
            if (image == null)
                image = GetComponent<Image>();
        }

        /// <summary>
        /// Applies the current color immediately, without a fade. It also drops any stored hide
        /// handle so Hide is not blocked by a coroutine that stopped with the object.
        /// </summary>
        private void OnEnable()
        {
            SetColor(GetOutlineColor());
            hideCoroutine = null;
        }

        /// <summary>
        /// Resets hover and scale, so a TriggerAlert cut short by deactivation doesn't leave the
        /// object enlarged.
        /// </summary>
        private void OnDisable()
        {
            isBeingHovered = false;
            transform.localScale = Vector3.one;
        }

        public bool IsHoverable()
        {
            return isHoverable;
        }

        /// <summary>
        /// Refreshes only when the default color is the one that would show, i.e. not hovered and
        /// still hoverable.
        /// </summary>
        public void SetDefaultColor(Color color)
        {
            defaultColor = color;
            if (!isBeingHovered && isHoverable)
                UpdateOutlineColor();
        }

        /// <summary>
        /// Refreshes only when the disabled color is the one that would show, i.e. not hovered and
        /// not hoverable.
        /// </summary>
        public void SetDisabledColor(Color color)
        {
            disabledColor = color;
            if (!isBeingHovered && !isHoverable)
                UpdateOutlineColor();
        }

        /// <summary>
        /// Sets hoverable without a refresh, then either fades to the current color or hides.
        /// EnableOutline(false) marks it not hoverable and starts the delayed hide.
        /// </summary>
        public virtual void EnableOutline(bool state)
        {
            SetHoverable(state, updateOutline: false);

            if (state)
                UpdateOutlineColor();
            else
                Hide();
        }

        /// <summary>
        /// On becoming hoverable, the hover state is read from the current mouse position, so a
        /// cursor already over the image shows the hovered color without waiting for a
        /// pointer-enter event.
        /// </summary>
        public virtual void SetHoverable(bool state, bool updateOutline = true)
        {
            if (isHoverable == state)
                return;

            isHoverable = state;

            if (isHoverable)
                isBeingHovered = IsHoveringOverObject();
            else
                isBeingHovered = false;

            if (updateOutline)
                UpdateOutlineColor();
        }

        /// <summary>
        /// Converts the mouse position into the image's local space and tests it against the rect.
        /// Returns false when there is no image or no active input module.
        /// </summary>
        private bool IsHoveringOverObject()
        {
            if (image == null || EventSystem.current.currentInputModule == null)
                return false;

            Vector2 mousePos = EventSystem.current.currentInputModule.input.mousePosition;
            return image.rectTransform.rect.Contains(image.transform.InverseTransformPoint(mousePos));
        }

        /// <summary>
        /// Active outranks hover in GetOutlineColor, so an active outline keeps its color while
        /// hovered.
        /// </summary>
        public void MarkAsActive(bool isActive)
        {
            if (this.isActive == isActive)
                return;

            this.isActive = isActive;
            UpdateOutlineColor();
        }

        public void SetHovered(bool state)
        {
            if (isBeingHovered == state)
                return;

            isBeingHovered = state;
            UpdateOutlineColor();
        }

        private void UpdateOutlineColor()
        {
            FadeToColor(GetOutlineColor());
        }

        /// <summary>
        /// Checks run in priority order; for example, active and hovered together return
        /// activeColor.
        /// </summary>
        private Color GetOutlineColor()
        {
            if (isActive)
                return activeColor;
            if (isBeingHovered)
                return hoveredColor;
            if (!isHoverable)
                return disabledColor;
            return defaultColor;
        }

        /// <summary>
        /// A pending hide is stopped first so it cannot deactivate the image after a newer visible
        /// color has been applied. An inactive or disabled image can't cross-fade, so its color is
        /// set directly and Show makes it visible. Otherwise the color cross-fades, and an
        /// invisible target also schedules the hide.
        /// </summary>
        private void FadeToColor(Color color)
        {
            if (image == null)
                return;

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
                hideCoroutine = null;
            }

            if (!image.gameObject.activeInHierarchy || !image.enabled)
            {
                SetColor(color);
                if (!IsColorInvisible(color))
                    Show();
                return;
            }
            else
            {
                image.CrossFadeColor(color, fadeDuration, ignoreTimeScale: true, useAlpha: true);

                if (IsColorInvisible(color))
                    Hide();
            }
        }

        /// <summary>
        /// Approximate comparison, so alpha values within float tolerance of 0 count as invisible.
        /// </summary>
        private bool IsColorInvisible(Color color)
        {
            return Mathf.Approximately(color.a, 0);
        }

        /// <summary>
        /// An invisible color disables the image instead of writing the color, so the renderer
        /// keeps its previous color.
        /// </summary>
        private void SetColor(Color color)
        {
            if (IsColorInvisible(color))
                image.enabled = false;
            else
                image.canvasRenderer.SetColor(color);
        }

        /// <summary>
        /// Does nothing if the image is already active and enabled. When the image ends up visible
        /// in the hierarchy, its alpha fades from 0 to 1.
        /// </summary>
        private void Show()
        {
            if (image.gameObject.activeSelf && image.enabled)
                return;

            image.gameObject.SetActive(true);
            image.enabled = true;

            // Crossfade if we're visible
            if (image.gameObject.activeInHierarchy)
            {
                image.canvasRenderer.SetAlpha(0);
                image.CrossFadeAlpha(1, fadeDuration, ignoreTimeScale: true);
            }
        }

        /// <summary>
        /// When the image isn't active in the hierarchy, a coroutine can't run on it, so it is
        /// disabled and deactivated at once.
        /// </summary>
        private void Hide()
        {
            if (image == null || !image.enabled || hideCoroutine != null)
                return;

            // Make sure it's not hoverable while it's fading away
            isBeingHovered = false;

            if (image.gameObject.activeInHierarchy)
                hideCoroutine = StartCoroutine(HideDelayed(fadeDuration));
            else
            {
                image.enabled = false;
                image.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The handle is cleared before the image is switched off, so a later Hide can schedule
        /// again.
        /// </summary>
        private IEnumerator HideDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            hideCoroutine = null;

            image.enabled = false;
            image.gameObject.SetActive(false);
        }

        /// <summary>
        /// Skips when there is no duration, no size change, or an inactive object, since a
        /// coroutine cannot start on an inactive GameObject.
        /// </summary>
        public void TriggerAlert()
        {
            if (triggerDuration <= 0 || animStartSize == Vector3.one || !gameObject.activeInHierarchy)
                return;

            StartCoroutine(DoTriggerAnim());
        }

        /// <summary>
        /// Uses scaled deltaTime. With triggerDuration 0.25 and start size 1.5, the scale is 1.25
        /// at 0.125 s. Lerp clamps t, so the last frame's overshoot still lands on one.
        /// </summary>
        private IEnumerator DoTriggerAnim()
        {
            float time = 0;
            while (time < triggerDuration)
            {
                time += Time.deltaTime;
                transform.localScale = Vector3.Lerp(animStartSize, Vector3.one, time / triggerDuration);
                yield return null;
            }

            transform.localScale = Vector3.one;
        }
    }
}
