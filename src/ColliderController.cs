/*
 * Wraps an ability's trigger collider. The ability registers itself here and switches the collider
 * on only for its attack window, and every trigger entry is passed on to that ability.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColliderController : MonoBehaviour
{
    private Collider _collider;

    private List<Collider> _colliders = new List<Collider>();
    private List<IEnemy> _enemies = new List<IEnemy>();
    /// <summary>
    /// Set by BaseAbility.Start; OnTriggerEnter needs it, and the collider is disabled until then.
    /// </summary>
    private BaseAbility _ability;

    private void Awake()
    {
        // Fetched in Awake, which runs before every Start, so SetColliderEnabled from another
        // Start finds it set.
        _collider = GetComponent<Collider>();
    }

    private void Update()
    {

    }

    public void SetBaseAttack(BaseAbility ability)
    {
        _ability = ability;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The ability filters non-enemies and repeat hits, so this forwards every contact
        // unchanged.
        _ability.ColliderOnTrigger(other);
    }

    public void SetColliderEnabled(bool enable)
    {
        _collider.enabled = enable;
    }

    public void ClearList()
    {
        _enemies.Clear();
    }
}
