/*
 * Spins the object about its Z axis at _rotationSpeed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class CSymbolRotation : MonoBehaviour
{
    [SerializeField]
    private float _rotationSpeed;
    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
    }

    private void Update()
    {
        _transform.Rotate(0f, 0f, _rotationSpeed * Time.deltaTime);
    }
}
