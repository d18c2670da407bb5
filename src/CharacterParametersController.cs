/*
 * Holds the player's hit points and, in Start, sends the maximum and then the current HP to the UI
 * controller, which draws their ratio.
 */
using UnityEngine;

public class CharacterParametersController : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private int _maxHP = 100;
    [SerializeField] private int _currentHP = 100;

    [SerializeField] private CharacterUIController _uiController;

    private void Start()
    {
        _uiController.SetMaxHP(_maxHP);
        _uiController.SetCurrentHP(_currentHP);
    }

    private void Update()
    {

    }
}
