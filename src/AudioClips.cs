/*
 * Holds the clips that are set in the inspector, grouped by the Header attributes; AudioPool
 * reaches them through its Clips field when it plays effects, music, totem and goblin sounds. No
 * playback logic lives here, so a field left unassigned only shows up when the sound that uses it
 * is requested.
 */
using UnityEngine;

public class AudioClips : MonoBehaviour
{
  [Header("Menu Sounds")]
  public AudioClip buttonTap;
  public AudioClip buttonTapClose;
	public AudioClip panelWooshOn;
	public AudioClip panelWooshOff;
  public AudioClip star1;
  public AudioClip star2;
  public AudioClip star3;
	public AudioClip questComplete;
  public AudioClip animalAdded;
  public AudioClip pageTurn;
  public AudioClip messageRecieved;
  public AudioClip messageSent;
	public AudioClip successPurchase;
	public AudioClip beatAFriend;
  public AudioClip loseLife;

	[Header("Sound Effects")]
	public AudioClip puzzleComplete;
  public AudioClip pathBreak;
  public AudioClip pickupChomp;

  [Header("Music and Background")]
	public AudioClip menuMusic;
  public AudioClip menuAmbience;
	public AudioClip totemMusic;

  [Header("Totem Sounds")]
  public AudioClip totemSpin;
  public AudioClip totemLever;
  public AudioClip totemLeverClick;
  public AudioClip totemPartStop;
  public AudioClip leverPullLoop;
  public AudioClip totemWinSparkle;
  public AudioClip totemWinWoosh;
  public AudioClip[] totemLaugh;
  public AudioClip noSpins;
  public AudioClip totemCountUp;

  [Header("Goblin Sounds")]
  public AudioClip logExplode;
  /// <summary>
  /// AudioPool picks one entry of this array at random on each call, so it must hold at least one
  /// clip; the same holds for goblinPain.
  /// </summary>
  public AudioClip[] goblinLaughs;
  public AudioClip[] goblinPain;
  public AudioClip goblinCountDown;
  public AudioClip goblinMapExplosion;
  public AudioClip beatGoblin;

  [Header("Intro Sounds")]
  public AudioClip introMusic;
  public AudioClip introSFX;
}
