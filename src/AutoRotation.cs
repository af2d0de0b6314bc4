/*
 * Spins its object every frame by a per-second Euler rotation scaled by the frame time.
 */
using UnityEngine;

public class AutoRotation : MonoBehaviour
{
    [SerializeField]
    [Header("Rotation Per Second")]
    private Vector3 _amount;

    /// <summary>
    /// Cached in Start so that Update rotates through this reference.
    /// </summary>
    Transform _transform;

    void Start()
    {
        _transform = transform;
    }

	void Update ()
    {
        _transform.Rotate(_amount * Time.deltaTime);
	}
}
