/*
 * Wires the scene at startup: it points the camera at the player's camera target and gives every
 * listed enemy the camera controller, so that hits can shake the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    [SerializeField] private CharacterControllerMoving _character;
    [SerializeField] private List<EnemyController> _enemies = new List<EnemyController>();
    [SerializeField] private CameraController _cameraController;

    private void Start()
    {
        _cameraController.SetTransform(_character.CameraTransform);

        foreach(var enemy in _enemies)
        {
            enemy.SetCameraController(_cameraController);
        }
    }

    private void Update()
    {

    }
}
