/*
 * Keeps one AudioSource's volume matched to AudioPool's effects level: it takes the current level
 * at Start, then follows every VolumeUpdateEvent until it is destroyed.
 */
using UnityEngine;

public class UpdateSoundVolume : MonoBehaviour
 {
	[SerializeField] private AudioSource _source;

	#region MonoBehaviour

  void Start()
  {
    // May be null in on boot
    if(AudioPool.Instance == null)
    {
      // If no pool exists at Start, this component never subscribes and keeps its inspector
      // volume.
      return;
    }
		// Get volume
		UpdateVolume(AudioPool.Instance.EffectsVolume);
		// Attach our delegate
		AudioPool.Instance.VolumeUpdateEvent += UpdateVolume;
	}
	
	void OnDestroy()
	{
		// Unsubscribing stops the pool from calling into a destroyed component after a scene
		// change.
		if (AudioPool.Instance)
		{
			AudioPool.Instance.VolumeUpdateEvent -= UpdateVolume;
		}
	}
	#endregion // MonoBehaviour

	private void UpdateVolume(float volume)
	{
    if(_source)
		{
			_source.volume = volume;
		}
	}
}
