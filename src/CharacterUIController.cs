/*
 * Draws the player's HP bar as current/max HP written into a material float. Each setter stores
 * its own value and recomputes the ratio with the other stored value.
 */
using UnityEngine;

public class CharacterUIController : MonoBehaviour
{
    [SerializeField] private MeshRenderer _hpBar;
    [SerializeField] private string _valueName = "_Value";
    private int _maxHP = 100;
    private int _currentHP = 100;

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void SetMaxHP(int maxHP)
    {
        _maxHP = maxHP;
        // The cast to float makes 30 of 100 give 0.3 instead of integer 0; current HP keeps its
        // default 100 until SetCurrentHP runs.
        _hpBar.material.SetFloat(_valueName, (float)_currentHP / _maxHP);
    }

    public void SetCurrentHP(int currentHP)
    {
        _currentHP = currentHP;
        _hpBar.material.SetFloat(_valueName, (float)_currentHP / _maxHP);
    }
}
