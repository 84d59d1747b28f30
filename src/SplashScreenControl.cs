/*
 * Shows a splash image while the main scene loads in the background, then activates that scene and
 * destroys the splash object. One coroutine started from Start runs every step: overlay tweens,
 * cloud-save authentication, and a wait until that manager stops asking to yield.
 */
using UnityEngine;
using System.Collections;
public class SplashScreenControl : MonoBehaviour 
{
    public Texture2D rainbowBotsSplash;

    public UITexture splashTex;
	public UITexture fadeTex;

	public Texture2D blackTexture;
	
	// Use this for initialization
	void Start ()
	{
		Input.multiTouchEnabled = false;
		StartCoroutine( SplashScreenProcedure() );
	}


	IEnumerator SplashScreenProcedure()
	{
        AsyncOperation sceneLoadOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( "MainGame" );
		
        // Keeps the loaded scene from replacing the splash until the fade below has finished.
        sceneLoadOp.allowSceneActivation = false;

		Texture2D blankTex = new Texture2D( blackTexture.width, blackTexture.height, blackTexture.format, false );
		Color[] cols = blackTexture.GetPixels();
		for( int i=0; i<cols.Length; i++ )
		{
			cols[i].a = 0f;
		}
		blankTex.SetPixels( cols );
		blankTex.Apply( false );
		fadeTex.mainTexture = blackTexture;
		
		// splash screen
		splashTex.mainTexture = rainbowBotsSplash;
		
        yield return new WaitForSeconds( 0.1f );

		TweenController.Instance.TweenAlpha( fadeTex, 0f, 1f );

        yield return new WaitForSeconds(1.0f);


        if (!CloudSaveManager.isAuthenticated)
        {
            CloudSaveManager.Authenticate();
        }


        yield return new WaitForSeconds( 3.5f );
        // After the fixed wait, polls each frame until the cloud-save manager stops asking to
        // yield.
        while(CloudSaveManager.ShouldYield)
        {
            yield return null;
        }

        CloudSaveManager.nowNeedsRestart();

        TweenController.Instance.TweenAlpha(fadeTex, 1f, 1f);

        yield return new WaitForSeconds(1.0f);

        sceneLoadOp.allowSceneActivation = true;

        // Waits for activation to complete before destroying the splash object.
        yield return sceneLoadOp;

        Destroy( gameObject );
	}
}
