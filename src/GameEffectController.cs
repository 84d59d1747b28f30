using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the particle effects: the effect prefab of an EffectId is Resources/Effects/ID.
/// </summary>
public class GameEffectController : MonoBehaviour
{
	public static GameEffectController Instance;

	//How long an effect shows once in place
	public float effectDuration = 1f;

	void Awake()
	{
		Instance = this;
	}

	//An effect at the position, under the parent; with a travel time it moves to the destination (world position)
	//after the delay. It is removed when done.
	public void PlayEffect(Vector3 position, EffectId id, Transform parent = null, Vector3 destination = default(Vector3), float travelTime = 0f, float delay = 0f)
	{
		GameObject effect = (GameObject)Instantiate(Resources.Load("Effects/" + id, typeof(GameObject)), position, Quaternion.identity);
		effect.transform.parent = parent;
		StartCoroutine(RunEffect(effect.transform, destination, travelTime, delay));
	}

	IEnumerator RunEffect(Transform effect, Vector3 destination, float travelTime, float delay)
	{
		if (travelTime > 0f)
		{
			yield return new WaitForSeconds(delay);
			Vector3 start = effect != null ? effect.position : destination;
			float startTime = Time.time;
			while (effect != null && Time.time < startTime + travelTime)
			{
				effect.position = Vector3.Lerp(start, destination, (Time.time - startTime) / travelTime);
				yield return null;
			}
			if (effect != null)
			{
				effect.position = destination;
			}
		}
		yield return new WaitForSeconds(effectDuration);
		if (effect != null)
		{
			Destroy(effect.gameObject);
		}
	}
}
