/*
 * Plays the assigned Animation over and over, forever, with a random pause of 1 to 3 seconds
 * before each play, and stops it once its clip length has passed.
 */
using UnityEngine;
using System.Collections;

public class SpiderHandler : MonoBehaviour 
{
  public Animation spiderAnimation;

  void Start() 
  {
    StartCoroutine(AnimateSpider());
  }

  IEnumerator AnimateSpider()
  {
    bool animate = true;

    while (animate) 
    {
      // The float overload of Random.Range is used here, so the pause can be any value from 1 to 3
      // seconds.
      yield return new WaitForSeconds(Random.Range(1f, 3f));
      spiderAnimation.Play();
      // Waiting the clip's own length lets one full play finish before Stop, whatever clip is
      // assigned.
      yield return new WaitForSeconds(spiderAnimation.clip.length);
      spiderAnimation.Stop();
    }
  }


}
