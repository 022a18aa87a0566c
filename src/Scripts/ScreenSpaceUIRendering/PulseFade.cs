/*
 * Scales a Graphic from startScale to targetScale through easing.VectorTween while fading its
 * alpha from full to zero over the same duration, repeating after pauseDuration while looping. It
 * starts on enable when playWhenActivated is set; disabling, Reset or turning looping off stops it
 * and restores startScale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PulseFade : MonoBehaviour
{
	[SerializeField] private Graphic m_targetGraphic;
	[SerializeField] private bool m_loop = true;
	public float duration = 1;
	public float pauseDuration = 0.2f;

	public Vector3 startScale = Vector3.one;
	public Vector3 targetScale = new Vector3(1.5f, 1.5f, 1.5f);

	public Easing.Type easingType = Easing.Type.OUT_QUAD;

	public bool playWhenActivated = true;

	private Easing easing;

	private void Awake()
	{
		if(m_targetGraphic == null) m_targetGraphic = GetComponent<Graphic>();
		easing = Easing.Get();
	}

	private void OnEnable()
	{
		if(playWhenActivated) DoAnim();
	}

	private void OnDisable()
	{
		Reset();
	}
	
	public void SetLoop(bool loop)
	{
		m_loop = loop;
		if(!loop) Reset();
		else DoAnim();
	}

	public void DoAnim()
	{
		if(m_targetGraphic == null) return;
		StartCoroutine(DoPulseFade());
	}
	
	public void Reset()
	{
		StopAllCoroutines();
		SetDefaultVisuals();
	}

	private void SetDefaultVisuals()
	{
		if(m_targetGraphic == null) return;
		// Alpha jumps to 1 at once, then fades to 0 over duration, so each cycle starts visible.
		m_targetGraphic.CrossFadeAlpha(1, 0, false);
		m_targetGraphic.CrossFadeAlpha(0, duration, false);
		m_targetGraphic.transform.localScale = startScale;
	}

	private IEnumerator DoPulseFade()
	{
		var pauseWait = new WaitForSeconds(pauseDuration);
		
		var scaleDelta = targetScale - startScale;
		float time;
		
		while(true)
		{
			SetDefaultVisuals();
			time = 0;
			while(time < duration)
			{
				time += Time.deltaTime;
				m_targetGraphic.transform.localScale = easing.VectorTween(easingType, time, startScale, scaleDelta, duration);
				yield return null;
			}
			// Snaps to the exact target, since the last step can pass duration.
			m_targetGraphic.transform.localScale = targetScale;
			
			if(!m_loop) yield break;
			
			yield return pauseWait;
		}
	}
}
