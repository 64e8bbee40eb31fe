/*
 * Spins its transform every frame by rotationsPerSecond, given in full turns per second per axis.
 */
using UnityEngine;

public class SpinController : MonoBehaviour
{
    public Vector3 rotationsPerSecond = new Vector3(0, 0.1f, 0);

    private Transform _transform;

    private void Start()
    {
        _transform = transform;
    }

    private void Update()
    {
        if (_transform != null)
        {
            ApplyDelta(Time.deltaTime);
        }
    }

    public void ApplyDelta(float delta)
    {
        // Converts turns to degrees: y 0.1 over a 0.5 s frame gives 0.5 × 360 × 0.1 = 18° about
        // local y, since the rotation is multiplied on the right.
        delta *= 360;
        // Apply new rotation
        Quaternion rotation = Quaternion.Euler(rotationsPerSecond * delta);
        _transform.rotation = _transform.rotation * rotation;
    }
}
