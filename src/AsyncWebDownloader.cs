/*
 * A lazily created singleton component downloads an image with WWW inside a coroutine and passes
 * the result to a callback. The first read of Instance creates a GameObject to host the component.
 * The callback receives the texture on success, or null when WWW reports any error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AsyncWebDownloader : MonoBehaviour {
    
    private static AsyncWebDownloader _instance;
    public static AsyncWebDownloader Instance {
        get {

            if (_instance == null) {
                GameObject go = new GameObject("AsyncWebDownloader");
                _instance = go.AddComponent<AsyncWebDownloader>();
            }

            return _instance;
        }
    }


    public void DownloadImage(string url, Action<Texture2D> callback) {
        StartCoroutine(Download(url, callback));
    }

    IEnumerator Download(string url, Action<Texture2D> callback) {
        WWW www = new WWW(url);
        
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            callback(www.texture);
        }
        else {
            callback(null);
        }
        www.Dispose();
    }
}
