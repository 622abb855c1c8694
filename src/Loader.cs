/*
 * Runs the startup screen: it scales the UI to the screen height, keeps the device awake and
 * running in the background, and records the Android version code. It then starts the Firebase
 * remote data fetch and analytics and loads the Menu scene after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Firebase.Analytics;
public class Loader : MonoBehaviour
{
    public Text version;
    public GameObject Scalar;
    // Start is called before the first frame update
    void Start()
    {
        // The scale is screen height divided by 2160, so a 1080-pixel-tall screen gives 0.5.
        Scalar.transform.localScale = new Vector2(Screen.height / 2160f, Screen.height / 2160f);
        version.text = "V. " + Application.version;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        GameManager.currentVersionCode = GetVersionCode();
        FireBaseManager.instance.FetchRemoteData();
        FireBaseManager.instance.LogEvent("Game Started");
        Analytics.CustomEvent("Game Started");
        StartCoroutine(LoadNextScene());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public IEnumerator LoadNextScene()
    {
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("Menu");
    }
    /// <summary>
    /// Reads versionCode for the running app's own package from the Android PackageManager through
    /// JNI; flags 0 request no extra package details.
    /// </summary>
    public int GetVersionCode()
    {
        using AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        string packageName = currentActivity.Call<string>("getPackageName");
        using AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
        return packageInfo.Get<int>("versionCode");
    }
}
