// A plain stand-in for the engine's Input System and UI packages: the members the scripts call, and
// Perform and Cancel, which raise what a device's input would.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public event Action<CallbackContext> performed, canceled;

        public void Perform(object value) => performed?.Invoke(new CallbackContext { _value = value });

        public void Cancel() => canceled?.Invoke(default);

        public struct CallbackContext
        {
            internal object _value;

            public TValue ReadValue<TValue>() where TValue : struct => _value is TValue value ? value : default;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
}
