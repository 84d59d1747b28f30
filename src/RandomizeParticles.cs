/*
 * Turns off looping on the particle systems on this object and its children. It then repeatedly
 * waits a random delay and plays the first system, restarting this cycle whenever the object is
 * re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Randomize the duration that a particle is off screen.
/// </summary>
public class RandomizeParticles : MonoBehaviour {

    public bool makeVeryInfrequent;

    float minLength = 1;
    float maxLength = 3;
       
    List<ParticleSystem> psArray = new List<ParticleSystem>();

    void Start()
    {
        // Infrequent mode changes the wait from the 1–3 second range to 3–6 seconds.
        if (makeVeryInfrequent)
        {
            minLength = 3;
            maxLength = 6;
        }
               //Self
        ParticleSystem particle = this.GetComponent<ParticleSystem>();
        if (particle != null)
        {
            psArray.Add(particle);
        }

        //Children
        psArray.AddRange(this.GetComponentsInChildren<ParticleSystem>());

        foreach (ParticleSystem ps in psArray)
        {
            ps.loop = false;
        }

        if (psArray.Count > 0)
        {
            //Start Anew
            StartCoroutine("PlayRandom");
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so on the first enable the list is still empty and Start begins
    /// the cycle. Later re-enables restart it here.
    /// </summary>
    void OnEnable()
    {
        if (psArray.Count > 0)
        {
            StartCoroutine("PlayRandom");
        }
    }
    void OnDisable()
    {
        // Stops the cycle by the same name it was started with, so it doesn't keep running while
        // the object is disabled.
        StopCoroutine("PlayRandom");
    }

    private IEnumerator PlayRandom()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(maxLength, minLength));
                      
            // Only the first system is played. The wait below covers its duration, so the next
            // random delay starts after it finishes.
            psArray[0].Play();
        
            yield return new WaitForSeconds(psArray[0].duration);
            //Wait for it to complete

        }
    }

}
