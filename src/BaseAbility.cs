/*
 * Base for timed melee abilities. SetParameters builds paused, reusable DOTween sequences from the
 * ability's durations. PerformAttack then enables the trigger collider for Time seconds, and
 * during that window ColliderOnTrigger damages each enemy at most once. EndAttack disables the
 * collider, clears the hit list and starts a cooldown of CooldownTime seconds, after which
 * AttackReseted allows the next attack. SetParameters must run before PerformAttack, because
 * PerformAttack uses the character controller that SetParameters stores.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BaseAbility : MonoBehaviour
{
    [SerializeField] protected string _abilityName;
    [SerializeField] protected ColliderController _colliderController;
    [SerializeField] protected ParticleSystem _particles;
    public string AbilityName => _abilityName;
    /// <summary>
    /// Set only through SetParameters; until then the timers are also null.
    /// </summary>
    protected AbilityParameters _parameters;

    protected CharacterControllerMoving _characterController;
    protected Transform _characterTransform;

    protected Sequence _preTimer;
    protected Sequence _timer;
    protected Sequence _resetTimer;

    /// <summary>
    /// True from PerformAttack until AttackReseted, so presses during the attack and its cooldown
    /// are ignored.
    /// </summary>
    protected bool _cooldown;
    /// <summary>
    /// The enemies already hit in the current attack window; EndAttack clears it.
    /// </summary>
    private List<IEnemy> _enemies = new List<IEnemy>();

    protected virtual void Start()
    {
        _colliderController.SetBaseAttack(this);
        // The collider starts disabled so nothing is hit before the first PerformAttack.
        _colliderController.SetColliderEnabled(false);

        // This is a global DOTween setting, so new tweens stay idle until Play or Restart is
        // called.
        DOTween.defaultAutoPlay = AutoPlay.None;
    }

    protected virtual void Update()
    {

    }

    public void SetParameters(AbilityParameters parameters, CharacterControllerMoving controller)
    {
        _characterController = controller;
        _characterTransform = controller.CharacterTransform;
        _parameters = parameters;

        // SetAutoKill(false) keeps the sequence alive after it completes, so the same sequence can
        // be restarted for every attack.
        _preTimer = DOTween.Sequence().SetAutoKill(false);
        _preTimer.SetId("preTimer");
        // After PreTime seconds this sequence would call StartAttack.
        _preTimer.AppendInterval(_parameters.PreTime);
        _preTimer.AppendCallback(StartAttack);
        // Pausing by id keeps the sequence from running until something restarts it by the same
        // id.
        DOTween.Pause("preTimer");

        _timer = DOTween.Sequence().SetAutoKill(false);
        _timer.SetId("timer");
        _timer.AppendInterval(_parameters.Time);
        _timer.AppendCallback(EndAttack);
        DOTween.Pause("timer");

        _resetTimer = DOTween.Sequence().SetAutoKill(false);
        _resetTimer.SetId("resetTimer");
        _resetTimer.AppendInterval(_parameters.CooldownTime);
        _resetTimer.AppendCallback(AttackReseted);
        DOTween.Pause("resetTimer");
    }

    public virtual void PerformAttack()
    {
        if (_cooldown)
        {
            return;
        }
        // Steps run in this order: open the hit window, block re-entry, then show effects and
        // start the attack timer.
        _colliderController.SetColliderEnabled(true);
        _cooldown = true;
        PlayParticles();

        Debug.Log("Start Attack");
        // The UI fill runs for Time plus CooldownTime, matching the timer chain started next.
        _characterController.OnCooldownUI(_abilityName);
        // Restarts, by its string id, the sequence built in SetParameters; after Time seconds it
        // calls EndAttack.
        DOTween.Restart("timer");
    }

    public virtual void StartAttack()
    {

    }

    protected virtual void EndAttack()
    {
        _colliderController.SetColliderEnabled(false);
        _enemies.Clear();
        // Chains the cooldown; for example, with Time 0.5 and CooldownTime 1, the next attack is
        // accepted 1.5 s after PerformAttack.
        DOTween.Restart("resetTimer");
    }

    protected virtual void AttackReseted()
    {
        _cooldown = false;
    }

    public virtual void DoDamage(IEnemy enemy)
    {

    }

    public virtual void SetCharacterTransform(Transform character)
    {
        _characterTransform = character;
    }

    public virtual void ColliderOnTrigger(Collider other)
    {
        // GetComponent returns null when the collider's object has no IEnemy; the null check below
        // then skips it.
        IEnemy enemy = other.GetComponent<IEnemy>();
        if (_enemies.Contains(enemy))
        {
            return;
        }
        if (enemy == null)
        {
            return;
        }
        // Recording the enemy before damaging it means later trigger entries from the same enemy
        // in this window are ignored.
        _enemies.Add(enemy);
        DoDamage(enemy);
    }

    protected virtual void PlayParticles()
    {
        _particles.Play();
    }
}
