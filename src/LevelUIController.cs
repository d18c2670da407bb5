/*
 * Connects ability settings to UI icon slots by list index and starts the cooldown animation of
 * the slot whose settings match an ability name.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUIController : MonoBehaviour
{
    [SerializeField] private List<UIAbilityController> _uiControllers = new List<UIAbilityController>();
    [SerializeField] private AbilityParametersConfig _abilityConfig;

    void Start()
    {
        var length = _abilityConfig.AbilityParameters.Count;

        if (_uiControllers.Count < length)
        {
            // Binds only as many entries as both lists share; 3 config entries with 2 slots binds
            // indices 0 and 1.
            length = _uiControllers.Count;
        }

        for (int i = 0; i < length; i++)
        {
            _uiControllers[i].SetAbilityParameters(_abilityConfig.AbilityParameters[i]);
        }
    }

    void Update()
    {
        
    }

    public void OnCooldown(string abilityName)
    {
        // An unknown name gives −1 and is ignored; otherwise the slot at the same index as the
        // config entry animates.
        int index = _abilityConfig.AbilityParameters.FindIndex(x => x.Name == abilityName);
        if (index < 0)
        {
            return;
        }
        _uiControllers[index].OnCooldown();
    }
}
