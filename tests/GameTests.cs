/*
 * Each test builds a fresh level through Level.Build and drives it only through the level's input
 * actions and whole frames. It then reads positions, the enemies' "_Value" and "_ImpactAmount"
 * floats and the slots' fill amounts. Tests run one at a time because the engine and the tween
 * library keep static state, and every Build unloads the level before it.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.05f, $"expected {expected}, got {actual}");
    }

    private static float Bar(Level level, int enemy) => level.Enemies[enemy].bar.GetFloat("_Value");

    /// <summary>
    /// Puts the front enemy back where Build placed it, overlapping the hitbox, after a knockback
    /// moved it away.
    /// </summary>
    private static void PlaceFrontEnemyInReach(Level level) => level.Enemies[0].transform.position = new Vector3(0f, 0f, 2.5f);

    [Fact]
    public void MovingFollowsTheMoveActionUntilReleasedOrStopped()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        level.Move.Perform(new Vector2(1f, -1f));
        level.Wait(0.5f);
        // Moving (1, -1) for 30 frames ends 5 units along each axis.
        Near(new Vector3(5f, 0f, -5f), level.Player.transform.position);
        level.Move.Cancel();
        level.Wait(0.5f);
        Near(new Vector3(5f, 0f, -5f), level.Player.transform.position);
        level.Player.CantMove();
        level.Move.Perform(new Vector2(1f, 0f));
        level.Wait(0.5f);
        Near(new Vector3(5f, 0f, -5f), level.Player.transform.position);
    }

    [Fact]
    public void AimingTurnsTheModelToGroundWithin50Units()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        // Pixel (600, 300) aims (600 - 400) / 60 = 3.33 units along +x from the camera, so the
        // model faces +x.
        level.Mouse.Perform(new Vector2(600f, 300f));
        Near(new Vector3(1f, 0f, 0f), level.Model.forward);
        // From 60 units up, the ray meets the ground 60 away, so the next aim, which would face
        // +z, is ignored.
        level.Camera.transform.localPosition = new Vector3(0f, 60f, 0f);
        level.Mouse.Perform(new Vector2(400f, 500f));
        Near(new Vector3(1f, 0f, 0f), level.Model.forward);
    }

    [Fact]
    public void AttackHitsTheEnemyInReachOncePerCooldownDownToZero()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        level.Attack.Perform(1f);
        level.Wait(0.2f);
        Assert.Equal(0.7f, Bar(level, 0), 3);
        level.Attack.Perform(1f);
        // A second attack within the cooldown does not empty the slot again.
        Assert.True(level.Slots[0].fillAmount > 0.2f);
        level.Wait(0.2f);
        PlaceFrontEnemyInReach(level);
        level.Attack.Perform(1f);
        level.Wait(0.2f);
        // The enemy put back in reach 0.4 s after the first hit takes no second hit, because the
        // 0.5 s cooldown has not run out.
        Assert.Equal(0.7f, Bar(level, 0), 3);
        level.Wait(0.3f);
        // Three more hits 0.9 s apart take the bar to 0.4, then 0.1, then 0, and not below.
        for (int hit = 2; hit <= 4; hit++)
        {
            PlaceFrontEnemyInReach(level);
            level.Attack.Perform(1f);
            level.Wait(0.9f);
        }
        Assert.Equal(0f, Bar(level, 0), 3);
        Assert.Equal(1f, Bar(level, 1), 3);
    }

    [Fact]
    public void HitEnemyIsPushedAwayFlashesAndShakesTheCamera()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        Vector3 start = level.Enemies[0].transform.position;
        Vector3 camera = level.Camera.transform.position;
        level.Attack.Perform(1f);
        level.Frame();
        level.Frame();
        Assert.True(level.Enemies[0].body.GetFloat("_ImpactAmount") > 0f);
        Assert.NotEqual(camera, level.Camera.transform.position);
        level.Wait(0.2f);
        Assert.Equal(0f, level.Enemies[0].body.GetFloat("_ImpactAmount"));
        Assert.Equal(camera, level.Camera.transform.position);
        level.Enemies[1].transform.position = new Vector3(1f, 0f, 2f);
        level.Wait(0.2f);
        Vector3 pushed = level.Enemies[0].transform.position;
        // The push runs along the facing +z, is between 4.4 and 4.8 units long, and has stopped
        // within the next 0.5 s.
        Near(new Vector3(0f, 0f, 1f), (pushed - start).normalized);
        Assert.InRange((pushed - start).magnitude, 4.4f, 4.8f);
        level.Wait(0.5f);
        Assert.Equal(pushed, level.Enemies[0].transform.position);
    }

    [Fact]
    public void CameraFollowsThePlayer()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        level.Move.Perform(new Vector2(0f, 1f));
        level.Wait(0.4f);
        level.Move.Cancel();
        level.Wait(3f);
        Near(level.Player.transform.position + new Vector3(0f, 10f, 0f), level.Camera.transform.position);
    }

    [Fact]
    public void SlotsShowTheirSpritesAndTheFirstRefillsAfterAnAttack()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        Assert.Same(level.Config.AbilityParameters[0].Sprite, level.Slots[0].sprite);
        Assert.Same(level.Config.AbilityParameters[1].Sprite, level.Slots[1].sprite);
        Assert.Equal(1f, level.PlayerBar.GetFloat("_Value"));
        Assert.Equal(1f, Bar(level, 0));
        level.Attack.Perform(1f);
        Assert.Equal(0f, level.Slots[0].fillAmount);
        level.Wait(0.35f);
        Assert.Equal(0.5f, level.Slots[0].fillAmount, 1);
        Assert.Equal(1f, level.Slots[1].fillAmount);
        level.Wait(0.4f);
        Assert.Equal(1f, level.Slots[0].fillAmount);
    }

    [Fact]
    public void ChargeSwingsWithoutDamageThroughItsOwnSlot()
    {
        Level level = Level.Build<ChargeAbility>("Charge");
        level.Attack.Perform(1f);
        level.Wait(0.6f);
        Assert.Equal(1f, Bar(level, 0));
        Assert.Equal(1f, level.Slots[0].fillAmount);
        // Charge uses slot 1: after 0.6 s of its 2 s cooldown, that slot is only partly refilled
        // while slot 0 stays full.
        Assert.InRange(level.Slots[1].fillAmount, 0.1f, 0.4f);
    }

    [Fact]
    public void UnloadedLevelNoLongerTakesInput()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        Engine.Unload();
        level.Attack.Perform(1f);
        // After Unload the old actions still exist, but an attack no longer empties the slot.
        Assert.Equal(1f, level.Slots[0].fillAmount);
    }

    [Fact]
    public void SwingHitsEachEnemyOnceAndPushesAlongTheFacing()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        level.Attack.Perform(1f);
        level.Wait(0.1f);
        // Bringing the enemy back mid-swing does not earn a second hit.
        PlaceFrontEnemyInReach(level);
        level.Wait(0.1f);
        Assert.Equal(0.7f, Bar(level, 0), 3);

        level = Level.Build<BaseAttack>("Base Attack");
        // Facing +x moves the hitbox to (1.5, 0, 0). The front enemy is then 2.5 off on z, beyond
        // the 1.5 half-sum, so only the side enemy at (2.5, 0, 0) is hit.
        level.Mouse.Perform(new Vector2(600f, 300f));
        level.Enemies[1].transform.position = new Vector3(2.5f, 0f, 0f);
        level.Attack.Perform(1f);
        level.Wait(0.5f);
        Assert.Equal(1f, Bar(level, 0), 3);
        Assert.Equal(0.7f, Bar(level, 1), 3);
        Assert.True(level.Enemies[1].transform.position.x > 6f);
    }
}
