/*
 * Holds a confirmation dialog's two buttons and two callbacks. Either handler runs its callback
 * first and then destroys the dialog's body picture and both buttons.
 */
using GraphWPF;
using PABCSystem;
using WPFObjects;

namespace LAEngine
{
    /// <summary>
    /// Bundles the confirm and cancel buttons with the actions run when each is chosen.
    /// </summary>
    public class ConfirmMenuData {
        public LAButton b_confirm;
        public LAButton b_cancel;
        public ButtonAction confirm;
        public ButtonAction cancel;
        public void Initialize()
        {
        }

        public ConfirmMenuData(LAButton _b_confirm, LAButton _b_cancel, ButtonAction _confirm, ButtonAction _cancel)
        {
            Initialize();
            b_confirm = _b_confirm;
            b_cancel = _b_cancel;
            confirm = _confirm;
            cancel = _cancel;
        }

        protected internal ConfirmMenuData()
        {
            Initialize();
        }
    }

	/// <summary>Диалоговое меню</summary>
    public class ConfirmMenu
    {
        public ConfirmMenuData Data;
        public PictureWPF r_body;

        public void Initialize()
        {

        }
        /// <summary>
        /// Data and r_body must be assigned before this is called. Because teardown follows the
        /// callback, the cancel action runs while the dialog is still on screen.
        /// </summary>
        public void OnCancel()
        {
            Data.cancel();
            r_body.Destroy();
            Data.b_confirm.Destroy();
            Data.b_cancel.Destroy();
        }

        /// <summary>
        /// Same order as OnCancel: the confirm action runs first, and the dialog is destroyed
        /// afterwards.
        /// </summary>
        public void OnConfirm()
        {
            Data.confirm();
            r_body.Destroy();
            Data.b_confirm.Destroy();
            Data.b_cancel.Destroy();
        }

        public ConfirmMenu()
        {
            Initialize();
        }
    }
}
