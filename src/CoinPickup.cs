/*
 * Fades a collectible coin in after a delay taken from its position, spins it now and then, and
 * lets a Ball collect it once it is at least half visible. Awake hides every child material and
 * schedules Show. Show starts the fade-in and rotation coroutines. A qualifying trigger calls
 * Hide, which fades the coin out and destroys it after one second. The visible flag, set by Show
 * and by the fade coroutine, decides whether a pickup counts.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class CoinPickup : MonoBehaviour
{
    public AudioClip spawnSound;
    public GameObject spawnPrefab;
	public AudioClip pickupSound;
    public GameObject pickupPrefab;
	
	private Transform thisTransform;
	private Material[] materials;
	private Color[] defaultColors;
	private float spawnOffset;
	private bool pickedUp;
	private bool visible;
	
	private float timeBetweenRotations = 3.0f;
	
	void Awake()
	{
		thisTransform = transform;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		materials = new Material[renderers.Length];
		defaultColors = new Color[renderers.Length];
		
		for(int i = 0; i < renderers.Length; ++i)
		{
			// Stores each renderer's material with its starting tint so fade-in can restore the
			// authored alpha, then sets alpha to 0 so the coin starts invisible.
			materials[i] = renderers[i].material;
			defaultColors[i] = materials[i].GetColor("_TintColor");
			
			Color color = defaultColors[i];
			color.a = 0.0f;
			materials[i].SetColor("_TintColor", color);
		}

		// Delay in seconds before Show. For a coin at y 1 and z 5 it is 5 * 0.4 + 1 = 3, so coins
		// further along z and higher up appear later.
		spawnOffset = (thisTransform.position.z * 0.4f) + thisTransform.position.y;
		Invoke("Show", spawnOffset);
	}

    public bool IsPickedUp()
    {
        return pickedUp;
    }

    public float GetFadeDelay()
    {
        return spawnOffset;
    }
    public void Show()
	{
		if(spawnSound != null)
		{
            GameManager.Instance.PlaySound(spawnSound, 0.5f);
		}
		
		if(spawnPrefab != null)
		{
			GameManager.Instance.StartFX(spawnPrefab, thisTransform.position, Quaternion.identity, null, 2.0f);
		}
		
		// Cleared before the fade so a repeated Show cannot be collected until the new fade-in
		// passes half alpha.
		visible = false;
		StopAllCoroutines();
		StartCoroutine(FadeElements(Fade.In, 0.5f));
		StartCoroutine(RotateCoin(timeBetweenRotations));
	}
	
	public void Hide()
	{
		StopAllCoroutines();
		StartCoroutine(FadeElements(Fade.Out, 0.3f));
		Destroy(gameObject, 1.0f);
	}
	
	void OnTriggerEnter(Collider other)
	{
		Ball ball = other.GetComponent<Ball>();
		
		// pickedUp stops repeated triggers from collecting the coin a second time while it fades
		// out.
		if(ball != null && pickedUp == false && visible == true)
		{
			pickedUp = true;
			
			if(pickupSound != null)
			{
                GameManager.Instance.PlaySound(pickupSound, 0.5f);
            }
			
			if(pickupPrefab != null)
			{
				GameManager.Instance.StartFX(pickupPrefab, thisTransform.position, Quaternion.identity, null, 2.0f);
			}
			
			Hide ();
		}
	}
	
	IEnumerator RotateCoin(float delaySecs)
	{
		float elapsedTime = 0.0f;
		float startTime = 0.0f;
		float fadeTime = 1.0f;
        
		while(true)
		{
			yield return new WaitForSeconds(delaySecs);

			elapsedTime = 0.0f;
			// Uses real time, so Time.timeScale does not change the spin. Each cycle turns Y from
			// 0 to about 180 degrees over one second, then starts again from 0 after delaySecs.
			startTime = Time.realtimeSinceStartup;
			
			while(elapsedTime < fadeTime)
			{
				elapsedTime = Time.realtimeSinceStartup - startTime;
                
                float t = elapsedTime / fadeTime;
                thisTransform.rotation = Quaternion.Euler(0.0f, t * 180.0f, 0.0f);
                
				yield return 0;
			}
		}
	}
	
	IEnumerator FadeElements(Fade inOut, float fadeTimeSecs)
	{
		float elapsedTime = 0.0f;
		float startTime = Time.realtimeSinceStartup;
		
		while(elapsedTime < 0.5f)
		{
			elapsedTime = Time.realtimeSinceStartup - startTime;
			// For a fade-in with fadeTimeSecs 0.5, alpha is 0.6 at 0.3 s, which passes 0.5 and
			// makes the coin collectable. The loop itself always runs for 0.5 s of real time.
			float alpha = (inOut == Fade.In) ? Mathf.Clamp01(elapsedTime / fadeTimeSecs) : 1.0f - Mathf.Clamp01(elapsedTime / fadeTimeSecs);
			
			if(inOut == Fade.In && alpha > 0.5f)
			{
				visible = true;
			}
			else if(inOut == Fade.Out && alpha < 0.5f)
			{
				visible = false;
			}
			
			for(int i = 0; i < materials.Length; ++i)
			{
				Color color = materials[i].GetColor("_TintColor");
				
				if(inOut == Fade.In)
				{
					color.a = Mathf.Min(alpha, defaultColors[i].a);
				}
				else
				{
					color.a = Mathf.Min(alpha, color.a);
				}
				
				materials[i].SetColor("_TintColor", color);
			}
			
			yield return 0;
		}
	}
}
