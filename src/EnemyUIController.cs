/*
 * Draws an enemy's HP bar as current/max HP written into a material float, recomputed whenever
 * either value is set.
 */
using UnityEngine;

public class EnemyUIController : MonoBehaviour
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
        _hpBar.material.SetFloat(_valueName, (float)_currentHP / _maxHP);
    }

    public void SetCurrentHP(int currentHP)
    {
        _currentHP = currentHP;
        // Float division gives fractional fills; for example, 40 of 100 writes 0.4.
        _hpBar.material.SetFloat(_valueName, (float)_currentHP / _maxHP);
    }
}
