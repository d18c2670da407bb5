using UnityEngine;

/// <summary>
/// Start is overridden empty, so the collider link and initial disabling of the base class do not
/// happen.
/// </summary>
public class ChargeAbility : BaseAbility
{
    protected override void Start()
    {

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
