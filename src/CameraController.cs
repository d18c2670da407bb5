/*
 * Makes the camera rig follow a target with smoothing and plays a short camera shake on request.
 */
using DG.Tweening;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private Camera _camera;
    [SerializeField] private Transform _cameraTransform;
    [SerializeField] private float _cameraSpeed = 5f;

    [SerializeField] private float _shakeDuration = 0.05f;
    [SerializeField] private float _shakeStrength = 0.1f;
    [SerializeField] private int _vibratoShake = 2;

    private Transform _targetTransform;

    void Start()
    {

    }

    void Update()
    {
        if (_targetTransform == null)
        {
            return;
        }

        // Moves a fraction dt × speed of the remaining distance each frame; at 60 fps with speed 5
        // that is about 8%, so the camera eases toward the target.
        _cameraTransform.position = Vector3.Lerp(_cameraTransform.position, _targetTransform.position, Time.deltaTime * _cameraSpeed);
    }

    public void Shake()
    {
        // The arguments are randomness 30, fade-out on and harmonic randomness. Play is called
        // explicitly because other Start methods set DOTween's default autoplay to none.
        _camera.DOShakePosition(_shakeDuration, _shakeStrength, _vibratoShake, 30f, true, ShakeRandomnessMode.Harmonic).Play();
    }

    public void SetTransform(Transform target)
    {
        _targetTransform = target;
    }
}
