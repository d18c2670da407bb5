using UnityEngine;

/// <summary>
/// Anything an ability can hit; the attacker's transform gives the knockback direction.
/// </summary>
public interface IEnemy
{
    void TakeDamage(int damage, Transform characterTransform);
}
