using UnityEngine;

/// <summary>
/// Start calls the base class, which links the collider and disables it until an attack.
/// </summary>
public class ChargeAbility : BaseAbility
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {

    }

    public override void StartAttack()
    {
    }

    public override void PerformAttack()
    {
        base.PerformAttack();
    }
}
