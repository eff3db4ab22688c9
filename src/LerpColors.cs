/*
 * Each frame blends the light from colorA to colorB and back, with Mathf.PingPong over time
 * setting the clamped blend factor.
 */
using UnityEngine;

public class LerpColors : MonoBehaviour 
{
	[SerializeField] private Light light;
	[SerializeField] private Color32 colorA;
	[SerializeField] private Color32 colorB;
	[SerializeField] private float time;
	
	private void Start () 
	{
	}
	
	private void Update () 
	{
		light.color = Color.Lerp(colorA, colorB, Mathf.PingPong(Time.time, time));
	}
}
