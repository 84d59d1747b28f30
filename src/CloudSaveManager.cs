/*
 * A static front for cloud saving that forwards each call to the GameServicesManager singleton and
 * does nothing when that instance is null. Only Authenticate logs an error in that case. The two
 * property getters return false instead of throwing, so callers can read them before the manager
 * exists.
 */
using UnityEngine;
using System;


//This is the interface to use. This does the checks and calls to the right place so nothing else needs to do this.
//This also calls the gc manager
public class CloudSaveManager
{
    /// <summary>
    /// Builds a tagged message and sends it to Unity's error log or normal log, depending on
    /// isError.
    /// </summary>
    static void trace(string category,string status, bool isError)
    {
        string msg = "[CloudSave][CSM]::[" + category + "]==" + status;

        if (isError) {
          Debug.LogError(msg);
        } else {
          Debug.Log (msg);
        }
    }


    static public void Authenticate() 
    {


        if (GameServicesManager.Instance == null)
        {
            trace("Authenticate","no gameservices manager",true);
            return;
        }

        GameServicesManager.Instance.Authenticate ();;

    }

    static public void Logout()
    {
      if (GameServicesManager.Instance == null)
        {
            
          return;
        }

        GameServicesManager.Instance.Logout ();

    }

    static public void nowNeedsRestart()
    {
      if (GameServicesManager.Instance == null)
        {
            
          return;
        }

        GameServicesManager.Instance.nowNeedsRestart ();

    }

    /// <summary>
    /// The data, play time and pause flag are passed through unchanged. With no manager the save is
    /// dropped and nothing is logged.
    /// </summary>
    static public void SaveGame(byte[] savedData, TimeSpan totalPlayTime,bool fromPause)
    {

        if (GameServicesManager.Instance == null)
        {

          return;
        }

        GameServicesManager.Instance.SaveGame (savedData, totalPlayTime , fromPause);

    }



    /// <summary>
    /// Reports false while no manager exists.
    /// </summary>
    static public bool ShouldYield {
        get {
            if (GameServicesManager.Instance == null)
            {
                return false;
            }
            return GameServicesManager.Instance.ShouldYield;

        }
    }

    /// <summary>
    /// Reports not authenticated while no manager exists, so callers need no null check of their
    /// own.
    /// </summary>
    static public bool isAuthenticated
    {
        get {
            if (GameServicesManager.Instance == null)
            {
                return false;
            }
            return GameServicesManager.Instance.isAuthenticated;

        }
    }
  
}
