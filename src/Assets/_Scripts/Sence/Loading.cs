/*
 * Loads the scene named by nextScene asynchronously as soon as the object starts, checks every 0.1
 * seconds until loading is done, and then destroys its own object; meanwhile OnGUI draws the raw
 * load progress as a number.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {
    public int progress;
    /// <summary>
    /// Static, so a caller can set the target scene before this object's Start runs.
    /// </summary>
    static public string nextScene = "defence";
    private AsyncOperation async;
	// Use this for initialization
	void Start () {
        StartCoroutine(LoadLevelWidthProgress());
	}

    private IEnumerator LoadLevelWidthProgress()
    {
        async = Application.LoadLevelAsync(nextScene);
        while (!async.isDone)
        {
            // just wait for scene loaded
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(gameObject);
    }
	// Update is called once per frame
	void Update () {
        // Climbs by 10 each frame and holds at 100, with no link to the real load progress.
        progress += 10;
        if (progress > 100)
        {
            progress = 100;
        }
	}

    void OnGUI()
    {

        GUI.Label(new Rect(100, 100, 100, 100), "" + async.progress);
    }
}
