/*
 * Carries out the main menu actions. Starting a new game resets the saved current level to Level_0
 * and saves before loading it. Continuing loads whatever level is saved. The new-game and rules
 * actions hand off to other screens. Menu buttons are cleared through the delButtons callback,
 * which must be set before these actions run.
 */
using PABCSystem;

namespace LAEngine
{
    /// <summary>
    /// Holds the five main menu buttons so they can be destroyed together.
    /// </summary>
    public class MainMenuButtons {
        public LAButton b_continue;
        public LAButton b_startNew;
        public LAButton b_rules;
        public LAButton b_about;
        public LAButton b_exit;
        public void Initialize()
        {
        }

        public MainMenuButtons(LAButton _b_continue, LAButton _b_startNew, LAButton _b_rules, LAButton _b_about, LAButton _b_exit)
        {
            Initialize();
            b_continue = _b_continue;
            b_startNew = _b_startNew;
            b_rules = _b_rules;
            b_about = _b_about;
            b_exit = _b_exit;
        }

        protected internal MainMenuButtons()
        {
            Initialize();
        }
    }

    /// <summary>Главное меню</summary>
    public class MainMenu {
        public MainMenuButtons Buttons;
        public LALoader loader;
        public ClearButtonsAction delButtons;
        public void Initialize()
        {
        }

        /// <summary>
        /// The level is written and saved before ChangeLevel, so the save file already points at
        /// Level_0. The level name is then read back from the loader rather than passed directly.
        /// </summary>
        public void StartNewGame()
        {
            loader.SetValue<string>("$.current_level", "Level_0");
            loader.SaveFile();
            LAEngine.ChangeLevel(loader.GetValue<string>("$.current_level"));
            // Hides the shared background picture once gameplay is on screen.
            LAGD.backgroundPic.Visible = false;
        }

        public void ReturnToMenu()
        {
            LAEngine.DrawMainMenu();
        }
        /// <summary>
        /// Destroys all five buttons, so every field of Buttons must be non-null.
        /// </summary>
        public void DestroyButtons()
        {
            Buttons.b_continue.Destroy();
            Buttons.b_startNew.Destroy();
            Buttons.b_rules.Destroy();
            Buttons.b_about.Destroy();
            Buttons.b_exit.Destroy();
        }
        /// <summary>
        /// Confirming starts a new game and cancelling redraws the main menu. The current menu
        /// buttons are cleared after the dialog is drawn.
        /// </summary>
        public void ConfirmStartNew()
        {
            LAEngine.DrawConfirmMenu("ВЫ УВЕРЕНЫ?", StartNewGame, ReturnToMenu);
            delButtons();
        }
        /// <summary>
        /// Loads the level stored under $.current_level and leaves the save file unchanged.
        /// </summary>
        public void ContinueGame()
        {
            LAEngine.ChangeLevel(loader.GetValue<string>("$.current_level"));
            delButtons();
            LAGD.backgroundPic.Visible = false;
        }
        public void ShowRules()
        {
            LAEngine.DrawRulesMenu();
            delButtons();
        }

        public MainMenu()
        {
            Initialize();
        }
    }
}
