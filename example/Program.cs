// This program does the engine's part: it builds the level that a scene would hold, sets the
// scripts' serialized fields as loading a scene does, runs the frames and turns typed lines into
// input actions.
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
    public readonly InputAction Attack = new InputAction(), AltAttack = new InputAction(), Move = new InputAction(), Mouse = new InputAction();
    public readonly List<(Transform transform, Material bar, Material body)> Enemies = new List<(Transform, Material, Material)>();
    public readonly List<Image> Slots = new List<Image>();
    public AbilityParametersConfig Config { get; private set; }
    public CharacterControllerMoving Player { get; private set; }
    public Material PlayerBar { get; private set; }
    public Transform Model { get; private set; }
    public Camera Camera { get; private set; }
    public float Elapsed { get; private set; }

    /// <summary>
    /// Unloads whatever level is there, builds this one and runs its first frame.
    /// </summary>
    public static Level Build<TAttack>(string abilityName) where TAttack : BaseAbility, new()
    {
        Engine.Unload();
        var level = new Level { Config = new AbilityParametersConfig() };
        level.Config.AbilityParameters.Add(Ability("Base Attack", 0.3f, 0.5f));
        level.Config.AbilityParameters.Add(Ability("Charge", 0.5f, 2f));

        var ground = new GameObject("Ground");
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        ground.AddComponent<Collider>().size = new Vector3(10f, 1f, 10f);

        var player = new GameObject("Player");
        var body = player.AddComponent<CharacterController>();
        level.Player = player.AddComponent<CharacterControllerMoving>();
        var playerBar = Child("HP Bar", player.transform, new Vector3(0f, 2f, 0f)).AddComponent<MeshRenderer>();
        level.PlayerBar = playerBar.material;
        var playerUI = Set(player.AddComponent<CharacterUIController>(), ("_hpBar", playerBar));
        Set(player.AddComponent<CharacterParametersController>(), ("_uiController", playerUI));
        level.Model = Child("Model", player.transform, Vector3.zero).transform;
        var hitbox = Child("Hitbox", level.Model, new Vector3(0f, 0f, 1.5f));
        hitbox.AddComponent<Collider>().size = new Vector3(2f, 2f, 2f);
        var attack = hitbox.AddComponent<TAttack>();
        Set(attack, ("_abilityName", abilityName), ("_colliderController", hitbox.AddComponent<ColliderController>()), ("_particles", hitbox.AddComponent<ParticleSystem>()));

        var rig = new GameObject("Camera Rig");
        level.Camera = Child("Camera", rig.transform, new Vector3(0f, 10f, 0f)).AddComponent<Camera>();
        var cameraController = Set(rig.AddComponent<CameraController>(), ("_camera", level.Camera), ("_cameraTransform", rig.transform));

        var enemies = new List<EnemyController> { level.Enemy("Front Enemy", new Vector3(0f, 0f, 2.5f)), level.Enemy("Side Enemy", new Vector3(4f, 0f, 0f)) };
        Set(new GameObject("Level").AddComponent<LevelController>(), ("_character", level.Player), ("_enemies", enemies), ("_cameraController", cameraController));

        var canvas = new GameObject("Canvas");
        var slots = new List<UIAbilityController>();
        for (int i = 0; i < 2; i++)
        {
            var slot = Child("Slot " + i, canvas.transform, Vector3.zero);
            var background = Child("Background", slot.transform, Vector3.zero).AddComponent<Image>();
            level.Slots.Add(Child("Fill", slot.transform, Vector3.zero).AddComponent<Image>());
            slots.Add(Set(slot.AddComponent<UIAbilityController>(), ("_image", level.Slots[i]), ("_background", background)));
        }
        var levelUI = Set(canvas.AddComponent<LevelUIController>(), ("_uiControllers", slots), ("_abilityConfig", level.Config));

        InputActionReference Reference(string name, InputAction action) => new InputActionReference { name = name, action = action };
        Set(level.Player, ("_characterController", body), ("_characterTransform", level.Model), ("_uiController", levelUI),
            ("_attackAction", Reference("Attack", level.Attack)), ("_altAttackAction", Reference("AltAttack", level.AltAttack)),
            ("_moveAction", Reference("Move", level.Move)), ("_mouseAction", Reference("Mouse", level.Mouse)),
            ("_abilitiesConfig", level.Config), ("_baseAttack", attack), ("_cameraTransform", player.transform));
        level.Frame();
        return level;
    }

    /// <summary>
    /// Runs one frame of 1/60 s.
    /// </summary>
    public void Frame()
    {
        Engine.Step(1f / 60f);
        Elapsed += 1f / 60f;
    }

    /// <summary>
    /// Runs frames at 60 a second for the given time.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60f); i++)
        {
            Frame();
        }
    }

    private EnemyController Enemy(string name, Vector3 position)
    {
        var enemy = new GameObject(name);
        enemy.transform.position = position;
        var bar = Child("HP Bar", enemy.transform, new Vector3(0f, 2f, 0f)).AddComponent<MeshRenderer>();
        var body = enemy.AddComponent<MeshRenderer>();
        Enemies.Add((enemy.transform, bar.material, body.material));
        var ui = Set(enemy.AddComponent<EnemyUIController>(), ("_hpBar", bar));
        var parameters = Set(enemy.AddComponent<EnemyParameterController>(), ("_uiController", ui));
        return Set(enemy.AddComponent<EnemyController>(), ("_characterController", enemy.AddComponent<CharacterController>()), ("_renderer", body), ("_parameterController", parameters));
    }

    private static AbilityParameters Ability(string name, float time, float cooldownTime)
    {
        return Set(new AbilityParameters(), ("_name", name), ("_preTime", 0f), ("_time", time), ("_cooldownTime", cooldownTime), ("_sprite", new Sprite { name = name }));
    }

    private static GameObject Child(string name, Transform parent, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>
    /// Sets fields by name, whatever their access, as the engine does when it loads a scene.
    /// </summary>
    private static T Set<T>(T target, params (string name, object value)[] fields)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (var (name, value) in fields)
        {
            Type type = target.GetType();
            while (type.GetField(name, flags) == null)
            {
                type = type.BaseType;
            }
            type.GetField(name, flags).SetValue(target, value);
        }
        return target;
    }
}

public static class Program
{
    private const string Commands = "commands: move X Y (move 0 0 lets go) | mouse X Y (screen pixel) | attack | alt | wait SECONDS";

    public static int Main()
    {
        Level level = Level.Build<BaseAttack>("Base Attack");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Run(level, line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                Print(level);
            }
            else
            {
                Console.WriteLine(Commands);
            }
        }
        Engine.Unload();
        return 0;
    }

    private static bool Run(Level level, string[] words)
    {
        var numbers = new List<float>();
        foreach (string word in words.Skip(1))
        {
            if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            {
                return false;
            }
            numbers.Add(number);
        }
        switch ((words.FirstOrDefault(), numbers.Count))
        {
            case ("move", 2) when numbers[0] == 0f && numbers[1] == 0f:
                level.Move.Cancel();
                break;
            case ("move", 2):
                level.Move.Perform(new Vector2(numbers[0], numbers[1]));
                break;
            case ("mouse", 2):
                level.Mouse.Perform(new Vector2(numbers[0], numbers[1]));
                break;
            case ("attack", 0):
                level.Attack.Perform(1f);
                break;
            case ("alt", 0):
                level.AltAttack.Perform(1f);
                break;
            case ("wait", 1):
                level.Wait(numbers[0]);
                return true;
            default:
                return false;
        }
        level.Frame();
        return true;
    }

    private static void Print(Level level)
    {
        string slots = string.Join(" ", level.Slots.Select(s => s.fillAmount.ToString("F2", CultureInfo.InvariantCulture)));
        Console.WriteLine(FormattableString.Invariant($"t={level.Elapsed:F2} player {level.Player.transform.position} facing {level.Model.forward} camera {level.Camera.transform.position} slots {slots}"));
        for (int i = 0; i < level.Enemies.Count; i++)
        {
            var (transform, bar, body) = level.Enemies[i];
            Console.WriteLine(FormattableString.Invariant($"  enemy {i + 1} {transform.position} bar {bar.GetFloat("_Value"):F2} flash {body.GetFloat("_ImpactAmount"):F2}"));
        }
    }
}
