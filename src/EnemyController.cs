/*
 * Moves an enemy with a CharacterController and reacts to hits. TakeDamage lowers HP through the
 * parameter controller, shakes the camera if one was assigned, and pushes the enemy away from the
 * attacker for a fixed time. It also flashes a shader value on the enemy's material. A reusable
 * DOTween sequence ends each push, and restarting it on every hit extends the push from the latest
 * hit.
 */
using DG.Tweening;
using UnityEngine;

public class EnemyController : MonoBehaviour, IEnemy
{
    [SerializeField] private CharacterController _characterController;
    [SerializeField] private MeshRenderer _renderer;
    [SerializeField] private EnemyParameterController _parameterController;

    [Header("Parameters")]
    [SerializeField] private float _speed = 5f;
    [SerializeField] private float _pushSpeed = 15f;
    [SerializeField] private float _pushTime = 0.3f;
    [SerializeField] private float _gravity = -1f;
    [SerializeField] private string _materialPushAmountName = "_ImpactAmount";

    private Vector3 _movingDirection = Vector3.zero;
    private Vector3 _pushingDirection = Vector3.zero;
    private CameraController _cameraController;

    private bool _pushing;
    private Sequence _timer;
    private Sequence _resetTimer;
    /// <summary>
    /// Not read or written elsewhere in this class; the material float is animated directly
    /// instead.
    /// </summary>
    private float _impactAmount = 0;

    private void Start()
    {
        // This is global; the push timer and the flash below only run because they are restarted
        // or played explicitly.
        DOTween.defaultAutoPlay = AutoPlay.None;

        _timer = DOTween.Sequence().SetAutoKill(false);
        _timer.SetId("pushTimer");
        // The interval goes into an empty sequence, so StopPushing fires _pushTime seconds after
        // each Restart.
        _timer.PrependInterval(_pushTime);
        _timer.AppendCallback(StopPushing);
        DOTween.Pause("pushTimer");
    }

    private void Update()
    {
        if (_characterController == null)
        {
            return;
        }

        if (!_characterController.isGrounded)
        {
            // Apply gravity directly to the direction vector
            _movingDirection.y = Time.deltaTime * _gravity;
        }

        // While pushed, the enemy moves only along the push direction at push speed, and the
        // gravity vector is not applied.
        if (_pushing)
        {
            _characterController.Move(_pushingDirection * Time.deltaTime * _pushSpeed);
            return;
        }

        // Move the CharacterController
        _characterController.Move(_movingDirection * Time.deltaTime * _speed);
    }

    public void SetCameraController(CameraController camera)
    {
        _cameraController = camera;
    }

    public void TakeDamage(int damage, Transform characterTransform)
    {
        _pushing = true;
        _parameterController.TakeDamage(damage);
        if (_cameraController != null)
        {
            _cameraController.Shake();
        }

        // Points from the attacker to the enemy with length 1; an enemy at (3, 0, 4) hit from the
        // origin moves along (0.6, 0, 0.8).
        _pushingDirection = (transform.position - characterTransform.position).normalized;
        // Restarting by reference affects only this enemy's sequence, so a new hit resets the push
        // to a full _pushTime.
        _timer.Restart();

        var sequence = DOTween.Sequence();

        // The flash raises the material value to 1 over 0.1 s and then returns it to 0 over 0.1 s.
        sequence.Append(_renderer.material.DOFloat(1f, _materialPushAmountName, 0.1f));
        sequence.Append(_renderer.material.DOFloat(0f, _materialPushAmountName, 0.1f));

        sequence.Play();
    }

    private void StopPushing()
    {
        _pushing = false;
    }
}
