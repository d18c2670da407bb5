/*
 * Serializable settings for one ability, edited in the Inspector: a name used for lookup, three
 * durations in seconds and an icon, all exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class AbilityParameters
{
    [SerializeField] private string _name;
    [SerializeField] private float _preTime;
    [SerializeField] private float _time;
    [SerializeField] private float _cooldownTime;
    [SerializeField] private Sprite _sprite;

    public string Name => _name;
    public float PreTime => _preTime;
    public float Time => _time;
    public float CooldownTime => _cooldownTime;
    public Sprite Sprite => _sprite;
}
