/*
 * Runs a web request as a coroutine and writes the outcome into a result object the caller owns;
 * output.error is null on success and "timeout" when the request stalls or runs too long.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FCWWW {
  public class FCWWWResult {
    public WWW www;
    public string error;
    
    public string text {
      get { return www.text; }
    }
  }
  
  public IEnumerator Post(FCWWWResult output, string url, WWWForm form, byte[] bytes=null, float timeout=10f, float emergencyTimeout=60f) {
    if( output== null ) {
      ZENLANIX.Debug.LogError( "FCWWW.Post: output must not be null" );
      yield break;
    }
    WWW www = null;
    // A form takes precedence over raw bytes; with neither, a plain GET is sent.
    if(form != null) {
       www = new WWW(url, form);
    } else if( bytes != null ) {
      www = new WWW(url, bytes);
    } else {
      www = new WWW(url);
    }

    float startTime = Time.realtimeSinceStartup;
    float lastChangeTime = startTime;
    float lastProgress = -1f;
    while( !www.isDone ) {
      float now = Time.realtimeSinceStartup;
      float progress = www.progress + www.uploadProgress;
      if( progress != lastProgress ) {
        lastProgress = progress;
        lastChangeTime = now;
      }
      // With the defaults, if download plus upload progress stops changing for more than 10
      // seconds, or 60 seconds pass in all, the request ends as a timeout even if it is still
      // moving.
      if( now - lastChangeTime > timeout || now - startTime > emergencyTimeout ) {
        output.www = www;
        output.error = "timeout";
        www.Dispose();
        yield break;
      }
      yield return null;
    }
    output.www = www;
    output.error = www.error;
  }
}
