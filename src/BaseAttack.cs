/*
 * A basic ability that deals a fixed damage and passes the attacker's transform along for the push
 * direction.
 */
using UnityEngine;

public class BaseAttack : BaseAbility
{
    [SerializeField] private int _damage = 30;

    public override void DoDamage(IEnemy enemy)
    {
        Debug.Log("Base Attack Do Damage");
        enemy.TakeDamage(_damage, _characterTransform);
    }
}
