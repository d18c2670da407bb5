// This program does the engine's part: it builds the level that a scene would hold, runs the frames
// and turns typed lines into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The level a scene would hold, and what a caller needs to drive and read it.
/// </summary>
public class Level
{
    /// <summary>
    /// Input actions that Run and the tests raise with Perform and Cancel; Build wraps each in an
    /// InputActionReference for the player.
    /// </summary>
    public readonly InputAction Attack = new(), AltAttack = new(), Move = new(), Mouse = new();
    /// <summary>
    /// One entry per enemy, in the order Enemy was called: its root transform, its HP bar material
    /// (read as "_Value") and its body material (read as "_ImpactAmount").
    /// </summary>
    public readonly List<(Transform transform, Material bar, Material body)> Enemies = new();
    public readonly List<Image> Slots = new();
    public AbilityParametersConfig Config;
    public CharacterControllerMoving Player;
    public Material PlayerBar;
    public Transform Model;
    public Camera Camera;
    public float Elapsed;

    /// <summary>
    /// Unloads the last level, builds this one and runs its first frame.
    /// </summary>
    public static Level Build<TAttack>(string abilityName) where TAttack : BaseAbility, new()
    {
        // The engine keeps every object in a static list, so the previous level is unloaded first;
        // otherwise its behaviours would still get Update and trigger messages in this level's
        // frames.
        Engine.Unload();
        var level = new Level { Config = new AbilityParametersConfig() };
        // Each entry gives a time and a cooldown in seconds: 0.3 and 0.5 for Base Attack, 0.5 and
        // 2 for Charge.
        level.Config.AbilityParameters.Add(Ability("Base Attack", 0.3f, 0.5f));
        level.Config.AbilityParameters.Add(Ability("Charge", 0.5f, 2f));

        // The ground box spans x and z from -5 to 5 and y from -1 to 0, so a straight-down mouse
        // ray from the camera meets its top at y = 0.
        Make("Ground", null, new Vector3(0f, -0.5f, 0f)).AddComponent<Collider>().size = new Vector3(10f, 1f, 10f);

        var player = Make("Player");
        var body = player.AddComponent<CharacterController>();
        level.Player = player.AddComponent<CharacterControllerMoving>();
        var playerBar = Make("HP Bar", player).AddComponent<MeshRenderer>();
        level.PlayerBar = playerBar.material;
        var playerUI = Set(player.AddComponent<CharacterUIController>(), ("_hpBar", playerBar));
        Set(player.AddComponent<CharacterParametersController>(), ("_uiController", playerUI));
        var model = Make("Model", player);
        level.Model = model.transform;
        // The hitbox sits 1.5 ahead of the model, so it turns with the model's facing. Against the
        // front enemy at z = 2.5 the gap is 1, under the half-sum (2 + 1) / 2 = 1.5, so the two
        // overlap from the start, while the side enemy at x = 4 is out of reach.
        var hitbox = Make("Hitbox", model, new Vector3(0f, 0f, 1.5f));
        hitbox.AddComponent<Collider>().size = new Vector3(2f, 2f, 2f);
        var attack = hitbox.AddComponent<TAttack>();
        Set(attack, ("_abilityName", abilityName), ("_colliderController", hitbox.AddComponent<ColliderController>()), ("_particles", hitbox.AddComponent<ParticleSystem>()));

        var rig = Make("Camera Rig");
        level.Camera = Make("Camera", rig, new Vector3(0f, 10f, 0f)).AddComponent<Camera>();
        var cameraController = Set(rig.AddComponent<CameraController>(), ("_camera", level.Camera), ("_cameraTransform", rig.transform));

        var enemies = new List<EnemyController> { level.Enemy("Front Enemy", new Vector3(0f, 0f, 2.5f)), level.Enemy("Side Enemy", new Vector3(4f, 0f, 0f)) };
        Set(Make("Level").AddComponent<LevelController>(), ("_character", level.Player), ("_enemies", enemies), ("_cameraController", cameraController));

        var canvas = Make("Canvas");
        var slots = new List<UIAbilityController>();
        for (int i = 0; i < 2; i++)
        {
            var slot = Make("Slot " + i, canvas);
            level.Slots.Add(Make("Fill", slot).AddComponent<Image>());
            var background = Make("Background", slot).AddComponent<Image>();
            slots.Add(Set(slot.AddComponent<UIAbilityController>(), ("_image", level.Slots[i]), ("_background", background)));
        }
        var levelUI = Set(canvas.AddComponent<LevelUIController>(), ("_uiControllers", slots), ("_abilityConfig", level.Config));

        InputActionReference Reference(string name, InputAction action) => new InputActionReference { name = name, action = action };
        Set(level.Player, ("_characterController", body), ("_characterTransform", level.Model), ("_uiController", levelUI),
            ("_attackAction", Reference("Attack", level.Attack)), ("_altAttackAction", Reference("AltAttack", level.AltAttack)),
            ("_moveAction", Reference("Move", level.Move)), ("_mouseAction", Reference("Mouse", level.Mouse)),
            ("_abilitiesConfig", level.Config), ("_baseAttack", attack), ("_cameraTransform", player.transform));
        // Every field is set before this first frame, because Step sends Awake and Start to all
        // components added since the last frame, and those may read what Set wrote.
        level.Frame();
        return level;
    }

    public void Frame()
    {
        // A fixed step of 1/60 s keeps timings exact in frames: 0.5 s is 30 frames.
        Engine.Step(1f / 60f);
        Elapsed += 1f / 60f;
    }

    public void Wait(float seconds)
    {
        // Rounds to whole frames: 0.35 s gives 21 frames and 0.2 s gives 12, while zero or a
        // negative time gives none.
        for (int i = 0; i < Math.Round(seconds * 60f); i++)
        {
            Frame();
        }
    }

    private EnemyController Enemy(string name, Vector3 position)
    {
        var enemy = Make(name, null, position);
        var bar = Make("HP Bar", enemy).AddComponent<MeshRenderer>();
        var body = enemy.AddComponent<MeshRenderer>();
        Enemies.Add((enemy.transform, bar.material, body.material));
        var ui = Set(enemy.AddComponent<EnemyUIController>(), ("_hpBar", bar));
        var parameters = Set(enemy.AddComponent<EnemyParameterController>(), ("_uiController", ui));
        return Set(enemy.AddComponent<EnemyController>(), ("_characterController", enemy.AddComponent<CharacterController>()), ("_renderer", body), ("_parameterController", parameters));
    }

    private static AbilityParameters Ability(string name, float time, float cooldownTime) =>
        Set(new AbilityParameters(), ("_name", name), ("_time", time), ("_cooldownTime", cooldownTime), ("_sprite", new Sprite()));

    private static GameObject Make(string name, GameObject parent = null, Vector3 localPosition = default)
    {
        var made = new GameObject(name);
        // The stub's SetParent keeps the local position, so the offset is set after parenting; a
        // null parent leaves the object at the top level.
        made.transform.SetParent(parent?.transform);
        made.transform.localPosition = localPosition;
        return made;
    }

    /// <summary>
    /// Sets serialized fields by name, as loading a scene does.
    /// </summary>
    private static T Set<T>(T target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            // Only non-public instance fields are found. A name with no such field makes GetField
            // return null, so SetValue throws a NullReferenceException, and a value of the wrong
            // type throws an ArgumentException.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }
}

public static class Program
{
    public static int Main()
    {
        // Invariant culture makes TryParse take a dot as the decimal point, and makes the F2
        // output use one, whatever the machine's settings.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Level level = Level.Build<BaseAttack>("Base Attack");
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // Empty words from repeated spaces are dropped; a blank line has no words, becomes
            // "/0" in Run and gets the help text.
            if (!Run(level, line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Console.WriteLine("commands: move X Y (0 0 lets go), mouse X Y (a pixel), attack, alt, wait SECONDS");
                continue;
            }
            string slots = string.Join(" ", level.Slots.Select(s => s.fillAmount.ToString("F2")));
            Console.WriteLine($"t={level.Elapsed:F2} player {level.Player.transform.position} facing {level.Model.forward} camera {level.Camera.transform.position} slots {slots}");
            foreach (var (transform, bar, body) in level.Enemies)
            {
                Console.WriteLine($"  enemy {transform.position} bar {bar.GetFloat("_Value"):F2} flash {body.GetFloat("_ImpactAmount"):F2}");
            }
        }
        Engine.Unload();
        return 0;
    }

    /// <summary>
    /// Turns a typed line into input and runs its frames; false when it is no command.
    /// </summary>
    private static bool Run(Level level, string[] words)
    {
        // Every word after the first must parse as a number; one that doesn't becomes NaN, and any
        // NaN voids the whole line.
        float[] n = words.Skip(1).Select(w => float.TryParse(w, out float x) ? x : float.NaN).ToArray();
        // The key is the first word plus the count of numbers: "wait 0.5" gives "wait/1" and "move
        // 1 0" gives "move/2", while "attack 1" gives "attack/1", which matches nothing.
        string command = n.Any(float.IsNaN) ? null : words.FirstOrDefault() + "/" + n.Length;
        InputAction action = command switch { "move/2" => level.Move, "mouse/2" => level.Mouse, "attack/0" => level.Attack, "alt/0" => level.AltAttack, _ => null };
        if (command == "wait/1")
        {
            level.Wait(n[0]);
            return true;
        }
        if (action == null)
        {
            return false;
        }
        // Only move treats 0 0 as letting go and raises canceled instead of performed; mouse 0 0
        // is a real pixel.
        if (action == level.Move && n[0] == 0f && n[1] == 0f)
        {
            action.Cancel();
        }
        else
        {
            // The conditional is typed by the object parameter, so attack and alt send a boxed
            // float 1, while move and mouse send a boxed Vector2 rather than a Vector3.
            action.Perform(n.Length == 0 ? 1f : new Vector2(n[0], n[1]));
        }
        // One frame after each input lets Update act on it before Main prints the state.
        level.Frame();
        return true;
    }
}
