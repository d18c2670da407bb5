/*
 * An asset holding the list of ability settings. Abilities look up their entry by name, and the UI
 * matches entries to icon slots by list index.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Ability Parameters Config", menuName = "Configs/Ability Parameters Config")]
public class AbilityParametersConfig : ScriptableObject
{
    public List<AbilityParameters> AbilityParameters => _abilityParameters;
    [SerializeField] private List<AbilityParameters> _abilityParameters = new List<AbilityParameters>();
}
