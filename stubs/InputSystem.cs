// Stand-in for Unity's input system (UnityEngine.InputSystem) and the LethalCompanyInputUtils API:
// actions bound to a key's path, performed when that key is pressed, and action classes whose
// marked properties become bound, enabled actions.
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem
{
    public class InputAction(string bindingPath)
    {
        private static readonly List<InputAction> enabled = [];

        private readonly string path = bindingPath;

        public event Action<CallbackContext>? performed;

        public void Enable() => enabled.Add(this);

        /// <summary>
        /// The keyboard's part: a key press, by binding path such as "&lt;Keyboard&gt;/equals",
        /// performs every enabled action bound to it.
        /// </summary>
        public static void Press(string bindingPath)
        {
            foreach (var action in enabled.FindAll(a => a.path == bindingPath))
            {
                action.performed?.Invoke(new CallbackContext());
            }
        }

        public readonly struct CallbackContext
        {
        }
    }
}

namespace LethalCompanyInputUtils.Api
{
    public enum KeyboardControl { Equals }

    [AttributeUsage(AttributeTargets.Property)]
    public class InputActionAttribute(KeyboardControl key) : Attribute
    {
        public KeyboardControl Key { get; } = key;

        public string? Name { get; set; }
    }

    public abstract class LcInputActions
    {
        /// <summary>
        /// Creates, binds and enables an action for each property marked [InputAction].
        /// </summary>
        protected LcInputActions()
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.GetCustomAttribute<InputActionAttribute>() is not { } attribute)
                {
                    continue;
                }
                var key = attribute.Key.ToString();
                var action = new InputAction($"<Keyboard>/{char.ToLowerInvariant(key[0])}{key[1..]}");
                action.Enable();
                property.SetValue(this, action);
            }
        }
    }
}
