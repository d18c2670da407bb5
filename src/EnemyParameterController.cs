/*
 * Keeps an enemy's hit points, never below zero, and mirrors every change to its HP bar UI.
 */
using UnityEngine;

public class EnemyParameterController : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private int _maxHP = 100;
    [SerializeField] private int _currentHP = 100;
    [SerializeField] private EnemyUIController _uiController;

    private void Start()
    {
        _uiController.SetMaxHP(_maxHP);
        _uiController.SetCurrentHP(_currentHP);
    }

    private void Update()
    {

    }

    public void TakeDamage(int damage)
    {
        _currentHP -= damage;
        // The clamp means 20 HP hit for 30 gives 0, not −10, so the bar never shows a negative
        // ratio.
        if (_currentHP < 0)
        {
            _currentHP = 0;
        }
        _uiController.SetCurrentHP(_currentHP);
    }
}
