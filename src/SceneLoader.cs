/*
 * Loads a scene by way of a scene named LoadingScreen. A holder object kept across loads runs a
 * coroutine that loads LoadingScreen, waits a second, loads the target, then destroys the holder.
 * A new call destroys any earlier holder, which stops its coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour {

    static GameObject tempObj;
	public static void LoadScene(string sceneName)
	{
        if (tempObj != null)
        {
            GameObject.Destroy(tempObj);
            tempObj = null;
        }
		tempObj = new GameObject();
        GameObject.DontDestroyOnLoad(tempObj);
		tempObj.AddComponent<SceneLoader>().StartCoroutine(LoadNextScene(sceneName));
	}

    public static IEnumerator LoadNextScene(string sceneToLoad)
    {
        AsyncOperation loadOp = Application.LoadLevelAsync("LoadingScreen");
        yield return loadOp;
        // Keeps the loading screen up for at least one second.
        yield return new WaitForSeconds(1f);

        AsyncOperation op = Application.LoadLevelAsync(sceneToLoad);
        yield return op;

        while (op.progress < 0.9f)
        {
            Debug.Log("Progress: " + op.progress);
            yield return null;
        }

        // Progress has been change to 90% here
        op.allowSceneActivation = true;

        Debug.Log("done loading");
        GameObject.Destroy(tempObj);
    }
}
