/*
 * Drives the player character. Input System callbacks, subscribed in Start and removed in
 * OnDestroy, set a movement vector, turn the character toward the mouse and trigger the base
 * attack. Update applies that vector through the CharacterController each frame unless CantMove
 * has been called. Start also finds the base attack's settings in the config by name and hands
 * them, with this controller, to the ability, which later calls OnCooldownUI to start its icon
 * animation.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CharacterControllerMoving : MonoBehaviour
{
    [SerializeField] private CharacterController _characterController;
    [SerializeField] private Transform _characterTransform;

    [Header("Parameters")]
    [SerializeField] private float _speed = 10f;
    [SerializeField] private float _gravity = -1f;

    [Header("Controllers")]
    [SerializeField] private LevelUIController _uiController;

    [Header("Actions")]
    [SerializeField] private InputActionReference _attackAction;
    [SerializeField] private InputActionReference _altAttackAction;
    [SerializeField] private InputActionReference _moveAction;
    [SerializeField] private InputActionReference _mouseAction;

    /// <summary>
    /// x and z come from the move input; y carries gravity and keeps its last value until the next
    /// move input resets it.
    /// </summary>
    private Vector3 _movingDirection = Vector3.zero;

    [Header("Abilities")]
    [SerializeField] private AbilityParametersConfig _abilitiesConfig;
    [SerializeField] private BaseAbility _baseAttack;

    private bool _canMove = true;

    [Header("Camera")]
    [SerializeField] private Transform _cameraTransform;

    public Transform CharacterTransform => _characterTransform;
    public Transform CameraTransform => _cameraTransform;

    void Start()
    {
        _attackAction.action.performed += AttackPerformed;
        _altAttackAction.action.performed += AltAttackPerformed;
        _moveAction.action.performed += MovePerformed;
        _moveAction.action.canceled += MoveCanceled;
        _mouseAction.action.performed += MousePerformed;

        // The lookup matches the ability's AbilityName against each config entry's Name. If
        // nothing matches, SetParameters is not called and the ability keeps no timers.
        var ability = _abilitiesConfig.AbilityParameters.Find(x => x.Name == _baseAttack.AbilityName);
        if (ability != null)
        {
            _baseAttack.SetParameters(ability, this);
        }
    }

    void Update()
    {
        if (_characterController == null)
        {
            return;
        }

        if (!_canMove)
        {
            return;
        }

        if (!_characterController.isGrounded)
        {
            // Apply gravity directly to the direction vector
            _movingDirection.y = Time.deltaTime * _gravity;
        }

        // Move the CharacterController
        _characterController.Move(_movingDirection * Time.deltaTime * _speed);
    }

    private void AttackPerformed(InputAction.CallbackContext context)
    {
        Debug.Log(_attackAction.name);
        // The ability itself ignores this press while it is attacking or cooling down.
        _baseAttack.PerformAttack();
    }

    private void AltAttackPerformed(InputAction.CallbackContext context)
    {
        Debug.Log(_altAttackAction.name);
    }

    private void MovePerformed(InputAction.CallbackContext context)
    {
        Vector2 input = context.ReadValue<Vector2>();
        _movingDirection.x = input.x;
        _movingDirection.y = 0f;
        // The 2D input's y axis maps to world z, so stick up means forward on the ground plane.
        _movingDirection.z = input.y;
    }

    private void MoveCanceled(InputAction.CallbackContext context)
    {
        // Releasing the input zeroes all three components, gravity included.
        _movingDirection = Vector3.zero;
    }

    private void MousePerformed(InputAction.CallbackContext context)
    {
        // The screen position is read as Vector2 and widened to Vector3 with z = 0, which
        // ScreenPointToRay accepts.
        Vector3 mousePos = context.ReadValue<Vector2>();
        Ray ray = Camera.main.ScreenPointToRay(mousePos);
        // Only hits within 50 units turn the character; if the ray misses, the facing is
        // unchanged.
        if (Physics.Raycast(ray, out RaycastHit hit, 50f))
        {
            // The look target takes the character's own height, so LookAt turns the character only
            // around the vertical axis.
            Vector3 direction = new Vector3(hit.point.x, _characterTransform.position.y, hit.point.z);
            _characterTransform.LookAt(direction);
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * 50f, Color.green);
        }
    }

    public void OnCooldownUI(string abilityName)
    {
        // LevelUIController finds the icon slot whose config entry has this name.
        _uiController.OnCooldown(abilityName);
    }

    public void CantMove()
    {
        // There is no matching call to allow movement again in this class, so Update stops moving
        // the character from then on.
        _canMove = false;
    }

    private void OnDestroy()
    {
        _attackAction.action.performed -= AttackPerformed;
        _altAttackAction.action.performed -= AltAttackPerformed;
        _moveAction.action.performed -= MovePerformed;
        _moveAction.action.canceled -= MoveCanceled;
        _mouseAction.action.performed -= MousePerformed;
    }
}
