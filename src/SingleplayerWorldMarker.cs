/*
 * Moves one world on the map through locked, opened and beaten states, each shown by its own set
 * of child objects. UpgradeState advances one step after a one-second delay. Open and Beaten read
 * the world's star count from LevelSelectPanel for the progress label. A tap either explains the
 * lock or opens the world through MapPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingleplayerWorldMarker : MonoBehaviour {

    public enum ProgressState {
        locked, opened, beaten
    }

    public string worldName;
    public int worldIndex;
    public ProgressState worldState;

    public GameObject lockState;
    public GameObject openState;
    public GameObject beatenState;
    public GameObject progressState;

    public UILabel progressLabel;
    public Color sectorColor;

    public TweenPosition bobTween;

    // Use this for initialization
    void Start () {
	}

    /// <summary>
    /// Calling this on a beaten world does nothing, since beaten is the last state.
    /// </summary>
    public void UpgradeState() {
        if (worldState == ProgressState.locked) {
            StartCoroutine(DelayedUnlock());
        } else if (worldState == ProgressState.opened) {
            StartCoroutine(DelayedComplete());
        }
    }

    IEnumerator DelayedUnlock() {
        // The coroutine stops if the object is deactivated during this delay, in which case the
        // state doesn't change.
        yield return new WaitForSeconds(1f);

        Open();
    }

    IEnumerator DelayedComplete() {
        yield return new WaitForSeconds(1f);

        Beaten();
    }

    public void Open() {
        worldState = ProgressState.opened;
        lockState.SetActive(false);
        beatenState.SetActive(false);

        //If you've never been in this world, show the open
        //background, and tween the worldM
        if (!KeychainPrefs.HasKey(DataKeys.HAS_FOUGHT_IN_WORLD + worldIndex))
        {
            // The flag key is DataKeys.HAS_FOUGHT_IN_WORLD with the world index appended. While
            // that key is absent, the open art shows and the marker bobs.
            progressState.SetActive(false);
            openState.SetActive(true);

            //play new or enter
            bobTween.Play(true);
        }
        //If you can be in this world, turn on the progress, 
        //turn off the map marker tween
        else
        {
            // Once the player has fought in the world, the label shows stars out of 18, e.g. 7
            // stars gives "7/18", and the bob stops.
            int starCount = LevelSelectPanel.Instance.GetWorldStarCount(worldIndex);

            progressState.SetActive(true);
            openState.SetActive(false);
            progressLabel.text = starCount + "/18";
            
            bobTween.enabled = false;
        }
    }

    public void Locked() {
        worldState = ProgressState.locked;
        openState.SetActive(false);
        lockState.SetActive(true);
        beatenState.SetActive(false);
        progressState.SetActive(false);
        bobTween.enabled = false;
    }

    /// <summary>
    /// A beaten world shows the progress label, and beatenState is kept off.
    /// </summary>
    public void Beaten() {
        worldState = ProgressState.beaten;
        openState.SetActive(false);
        lockState.SetActive(false);
        bobTween.enabled = false;

        int starCount = LevelSelectPanel.Instance.GetWorldStarCount(worldIndex);

        progressState.SetActive(true);
        beatenState.SetActive(false);
        progressLabel.text = starCount + "/18";
    }

    /// <summary>
    /// A locked world only gets an explanation; any other state opens the world.
    /// </summary>
    public void WorldButtonHit() {
        if (worldState == ProgressState.locked) {
            MapPanel.Instance.ShowLockedExplanation(worldIndex);
        } else {
            MapPanel.Instance.WorldButtonHit(worldIndex);
        }
    }
}
