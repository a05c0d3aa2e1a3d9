#nullable enable
using System.Windows;
using ColdWarSpyLib;
using WpfGameLib;

namespace ColdWarSpy;

public partial class NewGameWindow : Window
{
    #region field
    /// <summary>
    /// Stored delegate copy.
    /// </summary>
    private WglUtility.Arg1Action mMenuGameAction = null!;
    #endregion

    #region constructor
    /// <summary>
    /// Constructor for the window.
    /// </summary>
    public NewGameWindow()
    {
        this.InitializeComponent();
        this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }
    #endregion

    #region public methods
    /// <summary>
    /// This stores the delegate that performs the action when the player has chosen a new tutorial session or wishes to begin a new game.
    /// </summary>
    /// <param name="aMenuGameAction">Delegate for the action.</param>
    public void Init(WglUtility.Arg1Action aMenuGameAction)
    {
        this.mMenuGameAction = aMenuGameAction;
    }
    #endregion

    #region event handler
    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void reset1_Click(object sender, RoutedEventArgs e)
    {
        // Tutorial 1 uses game number 1 with rule set 1. The handler name and label are passed for
        // the log entry if setup throws.
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 1, 1, nameof(reset1_Click), "Tutorial 1 start");
    }

    /// <summary>
    /// Tutorial buttons pass game numbers 1-4, each with the rule set of the same number. Regular
    /// games always pass game number 5, and the button picks rule set 1-5. Both arguments arrive as
    /// object, so a non-int value falls back to 1 rather than throwing.
    /// </summary>
    private void GameSetup(object aGameNumberArg, object aRuleSetArg)
    {
        int gameNumber = (aGameNumberArg is int) ? (int)aGameNumberArg : 1;
        int ruleSet = (aRuleSetArg is int) ? (int)aRuleSetArg : 1;
        VariationList originalGame = new VariationList();
        // Existing settings are read first so that only the game number and rule set change and
        // every other stored variation is kept when written back.
        originalGame.ReadGameSettings();
        originalGame.GameNumberValue = gameNumber;
        originalGame.RuleSetValue = ruleSet;
        // Settings are written before the menu action runs, so whatever the menu starts reads the
        // new game number and rule set.
        originalGame.WriteGameSettings();
        // Init must have been called before any button is clicked. The field starts null, and an
        // unset delegate fails here after the settings are already saved.
        this.mMenuGameAction(gameNumber);
        // The dialog closes only after the menu action returns. If an earlier step throws, the
        // window stays open and the exception goes to the logging wrapper.
        this.Close();
    }

    /// <summary>
    /// This triggers the start of a new game based on which option teh player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void reset2_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 2, 2, nameof(reset2_Click), "Tutorial 2 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void reset3_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 3, 3, nameof(reset3_Click), "Tutorial 3 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void reset4_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 4, 4, nameof(reset4_Click), "Tutorial 4 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void resetg1_Click(object sender, RoutedEventArgs e)
    {
        // Every regular game uses game number 5. Only the rule set differs between the Game
        // buttons.
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 5, 1, nameof(resetg1_Click), "Game 1 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void resetg2_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 5, 2, nameof(resetg2_Click), "Game 2 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void resetg3_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 5, 3, nameof(resetg3_Click), "Game 3 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void resetg4_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 5, 4, nameof(resetg4_Click), "Game 4 start");
    }

    /// <summary>
    /// This triggers the start of a new game based on which option the player selects.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event Arguments.</param>
    private void resetg5_Click(object sender, RoutedEventArgs e)
    {
        WglUtility.Arg2ExceptionLogging(this.GameSetup, 5, 5, nameof(resetg5_Click), "Game 5 start");
    }
    #endregion
}
