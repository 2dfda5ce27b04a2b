/*
 * Holds three navigation buttons; ReturnToMainMenu draws the main menu and then destroys all three
 * buttons.
 */
namespace LAEngine
{
    public class NavigationMenu {
        public LAButton b_prev;
        public LAButton b_back;
        public LAButton b_next;
        public void Initialize() {
        }

        public NavigationMenu(LAButton _b_prev, LAButton _b_back, LAButton _b_next)
        {
            Initialize();
            b_prev = _b_prev;
            b_back = _b_back;
            b_next = _b_next;
        }

        /// <summary>
        /// All three buttons must be set first: after the parameterless constructor they stay null,
        /// so this call would throw.
        /// </summary>
        public void ReturnToMainMenu()
        {
            LAEngine.DrawMainMenu();
            b_prev.Destroy();
            b_back.Destroy();
            b_next.Destroy();
        }

        protected internal NavigationMenu()
        {
            Initialize();
        }
    }
}
