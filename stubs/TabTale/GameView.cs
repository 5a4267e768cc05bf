// Stand-in for the TabTale framework: GameView, the MonoBehaviour base of the game's views. It
// registers the view with the framework: [Inject] properties filled, then OnRegister, then
// AddListeners; RemoveListeners when the view is destroyed.
using UnityEngine;

namespace TabTale
{
    public class GameView : MonoBehaviour
    {
        private bool registered;

        /// <summary>
        /// Injection is complete when this returns.
        /// </summary>
        protected virtual void Awake()
        {
            Register();
        }

        /// <summary>
        /// Registers the view here if its Awake did not (a subclass hid Awake without calling
        /// base.Awake()).
        /// </summary>
        protected virtual void Start()
        {
            Register();
        }

        protected virtual void OnDestroy()
        {
            if (registered)
            {
                RemoveListeners();
            }
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }

        private void Register()
        {
            if (registered)
            {
                return;
            }

            registered = true;
            GameApplication app = GameApplication.Started();
            app.Context.Inject(this);
            OnRegister();
            AddListeners();
            app.ViewRegistered(this);
        }
    }
}
