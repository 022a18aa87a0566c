/*
 * Swings a Graphic's CanvasRenderer color between startColor and targetColor on a sine wave while
 * Play is true, through a coroutine started on enable or when Play is set; disabling stops it and
 * restores startColor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PulseAlpha : MonoBehaviour
{
	[Header("Sin Settings")]
	public float speed = 4.0f;
	public float factor = 0.5f;
	public float offset = 0.5f;
	
	[Header("Colors")]
	public Color startColor = Color.white;
	public Color targetColor = Color.red;
	
	[SerializeField] private bool m_play = true;
	[SerializeField] private Graphic m_targetGraphic;
	
	private void Awake()
	{
		if(m_targetGraphic == null) m_targetGraphic = GetComponent<Graphic>();
	}
	
	private void OnEnable()
	{
		if(m_play) StartAnim();
		else SetDefaultVisuals();
	}
	
	public bool Play
	{
		get { return m_play; }
		set 
		{
			m_play = value;
			if(value) StartAnim();
		}
	}
	
	private void OnDisable()
	{
		StopAllCoroutines();
		SetDefaultVisuals();
	}
	
	public void StartAnim()
	{
		StartCoroutine(DoSinPulse());
	}
	
	private void SetDefaultVisuals()
	{
		m_targetGraphic.canvasRenderer.SetColor(startColor);
	}
	
	private IEnumerator DoSinPulse()
	{
		while(m_play)
		{
			// Defaults give 0.5 ± 0.5, sweeping the whole blend; Color.Lerp clamps anything beyond
			// 0–1.
			float lerp = offset + (factor * Mathf.Sin(Time.time * speed));
			m_targetGraphic.canvasRenderer.SetColor(Color.Lerp(startColor, targetColor, lerp));
			yield return null;
		}
	}
}
