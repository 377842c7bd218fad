/*
 * Shows a loading scene while the next scene loads in the background with activation held back.
 * The switch happens after maxTime, or earlier on a mouse click once minTime has passed: with 1
 * and 3, a click at 0.5 s is ignored and one at 1.5 s switches. An empty sceneToLoad loads
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class NextSceneLoader : MonoBehaviour {

 
    float startTime;
    public string sceneToLoad;
    bool activateScene;

    [SerializeField]
    float minTime = 1f;
    [SerializeField]
    float maxTime = 3f;

    void Start() {

        startTime = Time.time;
        StartCoroutine(LoadScene());
    }

    void Update() {
        float dif = Time.time - startTime;
        if (dif > maxTime || (dif > minTime && Input.GetMouseButtonDown(0)))
            activateScene = true;

    }

    IEnumerator LoadScene() {

        if (!string.IsNullOrEmpty(sceneToLoad)) {
            AsyncOperation op = SceneManager.LoadSceneAsync(sceneToLoad);
            op.allowSceneActivation = false;
            yield return new WaitUntil(() => activateScene == true);

            op.allowSceneActivation = true;
        }
    }


}
