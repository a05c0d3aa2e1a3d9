/*
 * Runs the game's main window by feeding lists of wait states through HandleWaitState.
 * HandleWaitState records the head state in Utility.mState and dispatches it, and WaitPopper moves
 * that item to completed, runs its handler and, when the handler returns false, recurses onto the
 * next item until the list empties into END_CHECKS. The End Turn button runs the computer rounds,
 * battles, clean-up and spy movement, then the teleport and END_TURN steps that advance the turn
 * counter and redraw the map. New and loaded games rebuild the main grid and start a 20 ms timer
 * that keeps the help bar in step with the mouse. Game data lives in the global Utility.Work,
 * Utility.mState decides whether a new game may start, and mEndOfTurnMessages collects the report
 * lines of one turn across several steps.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using WpfGameLib;
using BattlegroupLib;
using ColdWarSpyLib;
using NLog;
using System.Windows;
using System.IO;
using System.Windows.Threading;
using System.Diagnostics;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows.Shapes;
using Brushes = System.Drawing.Brushes;
using Font = System.Drawing.Font;
using Utility = ColdWarSpyLib.Utility;
using Side = ColdWarSpyLib.Utility.Side;
using Image = System.Windows.Controls.Image;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Relative path, so File.Exists and the save and load calls resolve it against the
        /// process's current directory.
        /// </summary>
        private const string SaveFileName = "Scenarios\\save.xml";
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Pixel size of the map area, computed by GetViewScreen and passed to map1.AdjustSize.
        /// </summary>
        private int vWidth, vHeight;
        /// <summary>
        /// Report lines for the current turn. A new list is created by endTurnBtn_Click and by
        /// StartNewGame, and TeleportSpies, CheckEvents, CleanOutDead, MoveSpies and EndTurnState
        /// all add to or edit that same list before it is shown.
        /// </summary>
        public List<ResultLine> mEndOfTurnMessages;
        /// <summary>
        /// Stays null until the first SetupMainPanel call builds it. After that the same object is
        /// reused for every later game.
        /// </summary>
        private HotSpotButtonList mHotSpotButtons;

        // main
        public void HandleWaitState(object aArg)
        {
            // Takes object so it can be handed as a callback to Locations.Fill, map1.Init and
            // ComputerPlayerTurn. Any argument that is not a WaitStateWithArgList is reported and
            // ignored.
            WaitStateWithArgList lArg = aArg as WaitStateWithArgList;
            if (lArg == null) { ResultBox.ShowError("HandleWaitState: invalid arg"); return; }
            // An empty list falls back to END_CHECKS. Every chain therefore ends in the idle
            // state, even when its last handler returns false and nothing else is queued.
            WaitStateWithArg lNext = (lArg.GetCount() < 1) ? new WaitStateWithArg(Utility.WaitState.END_CHECKS) : lArg.GetFirstItem() ;
            // mState is written before dispatch, even for states that do nothing. After a chain
            // finishes it therefore reads END_CHECKS, which SetupMainPanel checks before allowing
            // a new game.
            Utility.mState = lNext.CurrentState;
            logger.Info("HandleWaitState: mState=" + Utility.mState);
            // The item is removed from the list only inside WaitPopper, through
            // MoveFirstItemToCompleted.
            switch (lNext.CurrentState)
            {
                case Utility.WaitState.TELEPORTSPYLIST:
                    TeleportSpyList();
                    break;
                case Utility.WaitState.PREGAME:
                    WaitPopper(PreGame, lArg);
                    break;
                case Utility.WaitState.STARTGAME:
                    WaitPopper(StartGame, lArg);
                    break;
                // ENDGAMELIST and TELEPORTSPYLIST are not passed to WaitPopper, so the current list
                // is not advanced. Each starts a fresh list of its own.
                case Utility.WaitState.ENDGAMELIST:
                    EndGameList();
                    break;
                case Utility.WaitState.TELEPORT_SPIES:
                    WaitPopper(TeleportSpies, lArg);
                    break;
                case Utility.WaitState.END_TURN:
                    WaitPopper(EndTurnState, lArg);
                    break;
                case Utility.WaitState.ENDGAME:
                    WaitPopper(EndGame, lArg);
                    break;
                case Utility.WaitState.RESET_MAIN_SCREEN:
                    WaitPopper(ResetMainScreen, lArg);
                    break;
                // Nothing is called for these two states, so the recursive chain stops here.
                case Utility.WaitState.UNKNOWN:
                case Utility.WaitState.END_CHECKS:
                    break;
                default:
                    ResultBox.ShowError("Unidentified Wait state " + lNext.CurrentState);
                    break;
            }
        }

        /// <summary>
        /// Pops the head item and runs its handler. Example: with [TELEPORT_SPIES, END_TURN,
        /// END_CHECKS], TeleportSpies returns false, so HandleWaitState sees END_TURN. EndTurnState
        /// returns false, so END_CHECKS is reached and the recursion ends.
        /// </summary>
        private void WaitPopper(Func<WaitStateWithArg, WaitStateWithArgList, bool> aFunc, WaitStateWithArgList arg)
        {
            WaitStateWithArg lCurrent = arg.MoveFirstItemToCompleted();
            if (lCurrent == null)
            {
                ResultBox.ShowError(aFunc.GetType().Name + ": No current item");
                return;
            }
            // A handler returns true when it has taken over control itself, for example by
            // starting its own chain. The rest of this list is then left unprocessed.
            if (!aFunc(lCurrent, arg))
            {
                HandleWaitState(arg);
            }
        }

        /// <summary>
        /// Builds the TELEPORT_SPIES, END_TURN, END_CHECKS chain that normally follows the spy
        /// movement step.
        /// </summary>
        private void TeleportSpyList()
        {
            logger.Info("TeleportSpyList:1:");
            // fake out what needs to occur after teleporting spies
            WaitStateWithArgList lWaitList = new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.TELEPORT_SPIES), 
                new WaitStateWithArg(Utility.WaitState.END_TURN), new WaitStateWithArg(Utility.WaitState.END_CHECKS));
            // The new list runs to END_CHECKS, leaving mState idle once the turn is done.
            HandleWaitState(lWaitList);
        }

        private bool StartGame(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // Returning false moves on to whatever follows STARTGAME. In MenuGameAction's list
            // nothing follows, so the empty list falls back to END_CHECKS.
            StartNewGame();
            return false;
        }

        private bool ResetMainScreen(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // Does nothing and returns false, so the chain moves straight on.
            return false;
        }

        private bool EndGame(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // Clearing the panel also removes MainGrid. SetupMainPanel adds it back for the next
            // game, and the next step, PREGAME, puts the intro message in its place.
            MainPanel.Children.Clear();
            Background = System.Windows.Media.Brushes.WhiteSmoke;
            return false; // NextActionList already updated
        }

        /// <summary>
        /// Gathers game actions and summarize results (monthly events)
        /// </summary>
        private bool EndTurnState(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // The counter goes up before any check, so the comparisons use the new turn. Example:
            // with mLastTurn 12, turn 12 becomes 13 and the game ends; turn 11 becomes 12 and the
            // last-turn warning is shown below.
            Utility.Work.mTurn++;
            if (Utility.Work.mTurn > Utility.Work.mLastTurn)
            {
                Utility.Work.Victory.TimeOutAll();
                // The game number is raised and saved, so the next game read from the settings
                // file is the next level. If the write fails, only an error is shown and the
                // ending goes on.
                Utility.Work.Variations.GameNumberValue++;
                if (!Utility.Work.Variations.WriteGameSettings())
                {
                    ResultBox.ShowError("Unable to update settings.txt . You will not be able to advance to next level.");
                }
                // The true flag marks this as the end-of-game victory view; vic_Click opens the
                // same window with false during play.
                VictoryWindow lVic = new VictoryWindow(Utility.Work.mTurn, true);
                lVic.CenterInScreen();
                lVic.ShowDialog();
                EndGameList();
                // True, because EndGameList has already run its own ENDGAME chain. Continuing the
                // old list would run END_TURN steps on a stopped game.
                return true;
            }
            logger.Info("endTurnState:2: ");
            // The ally-order flag is cleared at the start of every turn that continues.
            Utility.Work.mOrderedAlly = false;
            // this makes the status logical
            Utility.Work.Locations.ResetInvalidSpies(false, true); // reset missionValue for invalid spy operations
            // Upkeep runs before CheckEvents, so events for the new turn see the spy counts after
            // purchases and upkeep.
            Utility.Work.Players.UpkeepBuySpy(Utility.Work.Locations, Utility.Work.Events);
            CheckEvents();
            if (Utility.Work.YouDied)
            {
                // Names the spy behind the explosive event if there is one. Otherwise the generic
                // culprit text is used.
                EventItem ei = Utility.Work.Events.GetExplosiveEvent();
                string lCulpritName = "an explosive expert";
                if (ei != null)
                {
                    lCulpritName = ei.SpyValue.NameValue;
                }
                // game over
                Utility.SoundManager.StartSound("sirenlow", false);
                List<string> item = new List<string>();
                item.Add("A bomb explodes in your office, another success of " + lCulpritName + ".");
                item.Add("");
                item.Add("You are dead, so your game is over.");
                ResultBox.Show("You died!!!", false, ResultBox.CenterState.CenterScreen, -1, -1,
                                    new Font("Arial", 24, System.Drawing.FontStyle.Bold), null, item);
                // Death skips all end-of-turn messages and the map refresh, and goes straight to
                // the ENDGAMELIST chain.
                HandleWaitState(new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.ENDGAMELIST)));
                return true;
            }
            // Lines with empty text are dropped before display, including any blank spacer lines
            // added earlier in the turn.
            mEndOfTurnMessages.RemoveAll(x => x.Text.Length < 1);
            ShowTurnEvents("End of Turn", mEndOfTurnMessages);
            if (Utility.Work.mTurn == Utility.Work.mLastTurn)
            {
                List<string> item = new List<string>();
                item.Add("This is the last turn.");
                item.Add("");
                item.Add("Make it count.");
                ResultBox.Show("Warning", item, null, false);
            }
            // Rebuilds the location graphics on the map canvas with HandleWaitState as its
            // callback. A failure is only reported, and the turn still finishes.
            if (!Utility.Work.Locations.Fill(map1.gc, HandleWaitState))
            {
                ResultBox.ShowError("loadGame_Click: Fill locations failed");
            }
            // Need state END_CHECKS only
            mHotSpotButtons.SetupHotSpotButtons();
            Utility.Work.Locations.RemoveUnusedFromCanvas(map1.gc);

            // Set directly as well as by the END_CHECKS item that follows, so a new game can be
            // started as soon as this returns.
            Utility.mState = Utility.WaitState.END_CHECKS;
            // False lets the remaining END_CHECKS item of the chain run.
            return false;
        }

        private void EndGameList()
        {
            // ENDGAME clears the screen, PREGAME puts the intro back, and END_CHECKS leaves the
            // window idle so a new game can be started.
            WaitStateWithArgList lWaitList = new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.ENDGAME),
                new WaitStateWithArg(Utility.WaitState.PREGAME), new WaitStateWithArg(Utility.WaitState.END_CHECKS));
            // Runs at once through recursion. Callers must not keep using their own list
            // afterwards, which is why they return true.
            HandleWaitState(lWaitList);
        }

        private bool TeleportSpies(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            logger.Info("TeleportSpies:1:");
            // Moves spies through the TeleportSpy and ResetSpyImage callbacks and appends one
            // report line per action to mEndOfTurnMessages.
            Utility.Work.Locations.TeleportSpies(map1.gc, TeleportSpy, ResetSpyImage, mEndOfTurnMessages);
            // A header goes in front of the moves. Example: with two move lines the list becomes
            // [header, "", move1, move2]; with none it becomes [header, "", "None"].
            if (mEndOfTurnMessages.Count > 0)
            {
                mEndOfTurnMessages.Insert(0, new ResultLine(""));
            }
            else
            {
                mEndOfTurnMessages.Insert(0, new ResultLine("None"));
                mEndOfTurnMessages.Insert(0, new ResultLine(""));
            }
            mEndOfTurnMessages.Insert(0, new ResultLine("End of turn actions:"));
            // Neither parameter is read, which is why endTurnBtn_Click can call this with two
            // nulls.
            return false; // NextActionList already updated
        }

        /// <summary>
        /// Drives GameEngine. It is started by StartNewGame and LoadGameAction and stopped by
        /// ClearPreviousRectangles.
        /// </summary>
        DispatcherTimer gameTimer = new DispatcherTimer();
        /// <summary>
        /// Starts at MinValue, so the first tick always passes GameEngine's time check.
        /// </summary>
        DateTime mLastMoveAdjust = DateTime.MinValue;
        public MainWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            WindowState = WindowState.Normal;
            // The four menu items stay disabled until a game exists. StartNewGame and
            // LoadGameAction enable them.
            SetMenuEnable(Utility.Work.mTurn > 0);
            gameTimer.Tick += GameEngine;
            gameTimer.Interval = TimeSpan.FromMilliseconds(20);
            Utility.SoundManager.StartSound("shortsemper-fidelis", false);
            // NaN makes WPF size these elements to their content, which is Auto sizing.
            IntroMessage.Width = double.NaN;
            IntroMessage.Height = double.NaN;
            WinGameMessage.Width = double.NaN;
            WinGameMessage.Height = double.NaN;
            // The list holds only PREGAME. Once PreGame returns false, the empty list falls back
            // to END_CHECKS.
            HandleWaitState(new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.PREGAME)));
        }

        private void SetMenuEnable(bool aEnable)
        {
            vic.IsEnabled = aEnable;
            halls.IsEnabled = aEnable;
            fame.IsEnabled = aEnable;
            shame.IsEnabled = aEnable;
        }

        private void vic_Click(object sender, RoutedEventArgs e)
        {
            // False opens the in-game view of the victory window, as opposed to the end-of-game
            // view opened by EndTurnState.
            VictoryWindow lVic = new VictoryWindow(Utility.Work.mTurn, false);
            lVic.CenterInScreen();
            lVic.ShowDialog();
        }

        private void showcase_Click(object sender, RoutedEventArgs e)
        {
            ShowcaseWindow lshow = new ShowcaseWindow();
            lshow.CenterInScreen();
            lshow.ShowDialog();
        }

        private void fame_Click(object sender, RoutedEventArgs e)
        {
            HallOfFameWindow lHof = new HallOfFameWindow();
            // The hall of fame shows the US and NATO pair; shame_Click uses SOVIET and WARSAWPACT.
            // The exit check accepts everything and no prompt text is given, so this is a
            // view-only use of the window.
            lHof.Init(Side.US, Side.NATO, map1, IsFameOkToExit, new List<ResultLine>(), null);
            lHof.CenterInScreen();
            lHof.ShowDialog();
        }

        private void shame_Click(object sender, RoutedEventArgs e)
        {
            HallOfFameWindow lHos = new HallOfFameWindow();
            lHos.Init(Side.SOVIET, Side.WARSAWPACT, map1, IsFameOkToExit, new List<ResultLine>(), null);
            lHos.CenterInScreen();
            lHos.ShowDialog();
        }

        public bool IsFameOkToExit(object aObj, List<ResultLine> aLines)
        {
            return true;
        }

        private void newGame_Click(object sender, RoutedEventArgs e)
        {
            NewGameWindow ng = new NewGameWindow();
            // MenuGameAction is handed to the dialog as its callback for starting the game.
            ng.Init(MenuGameAction);
            ng.ShowDialog();
        }

        private void MenuGameAction(object arg1)
        {
            // SetupMainPanel returns true on failure. In that case an ENDGAMELIST chain has already
            // been started there.
            if (SetupMainPanel(true)) return; // fail

            // RESET_MAIN_SCREEN runs first as a no-op reset. STARTGAME then calls StartNewGame,
            // which needs the MainGrid that SetupMainPanel just restored.
            HandleWaitState(new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.RESET_MAIN_SCREEN),
                new WaitStateWithArg(Utility.WaitState.STARTGAME)));
        }

        private void loadGame_Click(object sender, RoutedEventArgs e)
        {
            // Runs LoadGameAction inside the library's exception-logging wrapper.
            WglUtility.Arg1ExceptionLogging(LoadGameAction, 1, "loadGame_Click", "menu game load");
        }

        private void LoadGameAction(object arg1)
        {
            if (!File.Exists(SaveFileName))
            {
                ResultBox.ShowError("No save file to read in");
                return;
            }
            // Passing false skips the idle-state check, so a saved game can be loaded in the
            // middle of a running game.
            if (SetupMainPanel(false)) return; // fail
            // Stops the timer and removes the old sprites. If a later step fails, the method
            // returns with the timer still stopped and the menus unchanged.
            ClearPreviousRectangles();
            map1.InitRoutines(SetHotSpotButtons); // call this BEFORE SetBackground
            map1.SetBackground();

            if (!Utility.Work.ReadFile(SaveFileName, false))
            {
                ResultBox.ShowError("LoadGameAction: Read save.xml failed");
                return;
            }
            // Locations are drawn only after ReadFile has replaced Utility.Work's data with the
            // saved game.
            if (!Utility.Work.Locations.Fill(map1.gc, HandleWaitState))
            {
                ResultBox.ShowError("loadGame_Click: Fill locations failed");
                return;
            }
            mHotSpotButtons.SetupHotSpotButtons();
            map1.CreateGlowCraterImage(); // this needs to occur after reading examsg.txt
            // Event effects move or remove spies on the map through these two methods.
            Utility.Work.Events.SetTeleportRtn(TeleportSpy, RemoveSpy);

            SetMenuEnable(true);
            gameTimer.Start();
        }

        private void saveGame_Click(object sender, RoutedEventArgs e)
        {
            // Writes the whole of Utility.Work to the fixed save path, overwriting any earlier
            // save.
            if (!Utility.Work.WriteFile(SaveFileName))
            {
                ResultBox.ShowError("saveGame_Click: Read save.xml failed");
                return;
            }
            ResultBox.Show("Success", "Game saved successfully", null, false, ResultBox.CenterState.CenterScreen);
        }

        private void reset1_Click(object sender, RoutedEventArgs e)
        {
            // Each reset button reads the settings into a separate VariationList, changes only the
            // game number (1 to 5) and writes it back. The running game in Utility.Work is not
            // touched.
            VariationList lVar = new VariationList();
            lVar.ReadGameSettings();
            lVar.GameNumberValue = 1;
            if (!lVar.WriteGameSettings()) { ResultBox.ShowError("Unable to update settings.txt . The tutorial was not reset."); return; }
            ResultBox.Show("Success", "Reset to first Tutorial", null, false, ResultBox.CenterState.CenterScreen);
        }

        private void reset2_Click(object sender, RoutedEventArgs e)
        {
            VariationList lVar = new VariationList();
            lVar.ReadGameSettings();
            lVar.GameNumberValue = 2;
            if (!lVar.WriteGameSettings()) { ResultBox.ShowError("Unable to update settings.txt . The tutorial was not reset."); return; }
            ResultBox.Show("Success", "Reset to second Tutorial", null, false, ResultBox.CenterState.CenterScreen);
        }

        private void reset3_Click(object sender, RoutedEventArgs e)
        {
            VariationList lVar = new VariationList();
            lVar.ReadGameSettings();
            lVar.GameNumberValue = 3;
            if (!lVar.WriteGameSettings()) { ResultBox.ShowError("Unable to update settings.txt . The tutorial was not reset."); return; }
            ResultBox.Show("Success", "Reset to third Tutorial", null, false, ResultBox.CenterState.CenterScreen);
        }

        private void reset4_Click(object sender, RoutedEventArgs e)
        {
            VariationList lVar = new VariationList();
            lVar.ReadGameSettings();
            lVar.GameNumberValue = 4;
            if (!lVar.WriteGameSettings()) { ResultBox.ShowError("Unable to update settings.txt . The tutorial was not reset."); return; }
            ResultBox.Show("Success", "Reset to fourth Tutorial", null, false, ResultBox.CenterState.CenterScreen);
        }

        private void reset5_Click(object sender, RoutedEventArgs e)
        {
            VariationList lVar = new VariationList();
            lVar.ReadGameSettings();
            lVar.GameNumberValue = 5;
            if (!lVar.WriteGameSettings()) { ResultBox.ShowError("Unable to update settings.txt . The tutorial was not reset."); return; }
            ResultBox.Show("Success", "Reset to Standard Game 5", null, false, ResultBox.CenterState.CenterScreen);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Measures the grid once the window has loaded, so later size changes have a starting
            // size.
            GetViewScreen();
        }

        private void endTurnBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new list per turn, so no report lines carry over from the previous turn.
            mEndOfTurnMessages = new List<ResultLine>();
            int lOnlyEnemies = 0;
            Utility.SoundManager.StartSound("sneak2", false);
            if (lOnlyEnemies == 0)
            {
                // The computer plays all four sides, US included, in this fixed order, each with
                // its own ComputerPlayerTurn.
                List<Side> lSides = new List<Side>() { Side.SOVIET, Side.NATO, Side.WARSAWPACT, Side.US };
                foreach (Side lSide in lSides)
                {
                    logger.Info("endTurnBtn_Click:2: side=" + lSide);
                    ComputerPlayerTurn lComputerTurn = new ComputerPlayerTurn(map1, HandleWaitState);
                    lComputerTurn.DoRound(lSide);
                }
            }
            // Diamond is taken from the off-map list and is on the map only during the battle
            // phase. It is removed again after the dead are cleaned out.
            SpyItem lDiamond = Utility.Work.Offmap.GetSpyByName("Diamond");
            if (lDiamond != null) AssignDiamondTarget(lDiamond);
            List<BattleGroup> lCombatGroupList = new List<BattleGroup>();
            List<ResultLine> lPostMsg = new List<ResultLine>();
            foreach (Location lLoc in Utility.Work.Locations.Items)
            {
                logger.Debug("endTurnBtn_Click:4: loc='" + lLoc.Name + "'");
                List<BattleGroup> lResList;
                // Each location fights its own battles. Battle groups are gathered for the mission
                // window, and messages collect in lPostMsg.
                CombatGroup.DoBattles(lLoc, out lResList, map1.gc, lPostMsg);
                if (lResList.Count > 0) lCombatGroupList.AddRange(lResList);
            }
            logger.Info("endTurnBtn_Click:5: summaryCnt=" + lPostMsg.Count);
            if (lPostMsg.Count > 0)
            {
                lPostMsg.RemoveAll(x => x.Text.Length < 1);
                ShowTurnEvents("Messages", lPostMsg);
            }
            // The mission window opens only when at least one battle produced a battle group.
            if (lCombatGroupList.Count > 0)
            {
                Utility.SoundManager.StartSound("sneaksaround", false);
                MissionSetupWindow lMissionOptionsWindow = new MissionSetupWindow(null, lCombatGroupList, true, false);
                lMissionOptionsWindow.CenterInScreen();
                lMissionOptionsWindow.ShowDialog();
            }

            logger.Info("endTurnBtn_Click:6:");
            // post combat
            foreach (Location lLoc in Utility.Work.Locations.Items)
            {
                // Casualties are removed after the mission window closes and before any spy moves.
                lLoc.CleanOutDead(map1.gc, mEndOfTurnMessages);
            }
            logger.Info("endTurnBtn_Click:7:");
            // This runs whenever Diamond was found, even if no target was assigned.
            if (lDiamond != null) RemoveDiamond(lDiamond);
            // animation
            // returns bool
            if (!Utility.Work.Locations.MoveSpies(map1.gc, mEndOfTurnMessages))
            {
                logger.Info("endTurnBtn_Click:8: no anim");
                // False means no spy needs animating, so teleport and the END_TURN chain run now.
                // With animation, this method ends without running END_TURN.
                TeleportSpies(null, null);
                HandleWaitState(new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.END_TURN)));
            }
            logger.Info("endTurnBtn_Click:9:");
        }

        /// <summary>
        /// Remove Diamond from game
        /// </summary>
        private void RemoveDiamond(SpyItem aDiamond)
        {
            // Diamond is removed both from the off-map list and, if present, from the location it
            // was added to.
            int lOffmapIndex = Utility.Work.Offmap.FindName(aDiamond.NameValue);
            Utility.Work.Offmap.RemoveAt(lOffmapIndex);
            Location lLoc = Utility.Work.Locations.GetSpyLocation(aDiamond.NameValue);
            // If Diamond was never placed because it had no target, there is no location, and only
            // an error is logged.
            if (lLoc == null)
            {
                logger.Error("RemoveDiamond: Can't find '" + aDiamond.NameValue + "'");
                return;
            }
            lLoc.RemoveExistingSpy(aDiamond, map1.gc);
        }

        /// <summary>
        /// Find a target for Diamond.
        /// Only available ally spies are available.
        /// At least one ally spy must exist. Otherwise the mission fails.
        /// </summary>
        private void AssignDiamondTarget(SpyItem aDiamond)
        {
            List<SpyItem> lSeducables = GetTargetSeducables(aDiamond);
            // With no candidates, Diamond stays unplaced and takes no part in this turn's battles.
            if (lSeducables == null || lSeducables.Count < 1) return; // no need to seduce...

            // Gives an index from 0 to Count minus 1. Example: 3 candidates, Next(300) yields 0 to
            // 299, and dividing by 100 gives 0, 1 or 2.
            SpyItem lTargetSpy = lSeducables[(Utility.rnd.Next(lSeducables.Count * 100) / 100)];
            Location lLoc = Utility.Work.Locations.GetSpyLocation(lTargetSpy.NameValue);
            if (lLoc == null) return;

            aDiamond.MissionValue = SpyItem.MissionType.SEDUCE;
            aDiamond.Target = lTargetSpy.NameValue;
            aDiamond.OffReadiness = 80;
            aDiamond.DoAttack = true;
            aDiamond.FillSprite("spy");
            // Diamond joins the target's own location, so the seduce attack can take part in that
            // location's battles.
            lLoc.AddExistingSpy(map1.gc, aDiamond, false);
        }

        private List<SpyItem> GetTargetSeducables(SpyItem aSpy)
        {
            List<SpyItem> lResults = new List<SpyItem>();
            List<SpyItem> lSpyList = Utility.Work.Locations.GetAllSpies();
            // Targets come from the faction opposed to Diamond's own side.
            Utility.Faction lThoseGuys = Utility.GetEnemyFaction(Utility.SideToFaction(aSpy.SideValue));
            foreach (SpyItem lSpy in lSpyList)
            {
                // A spy qualifies only if it belongs to the enemy faction, Diamond can seduce it,
                // and it is not an objective.
                if (Utility.SideToFaction(lSpy.SideValue) != lThoseGuys || !aSpy.TargetIsSeducableByUs(lSpy) || lSpy.IsObjective()) continue;
                // ready for seduction !!
                lResults.Add(lSpy);
            }
            return lResults;
        }

        private void mnuInstructions_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(InstructionsAction, "mnuInstructions_Click", "Instructions Menu");
        }

        private void InstructionsAction()
        {
            // display html
            Process.Start("Web\\instructions.htm");
        }

        private void about_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(AboutAction, "about_Click", "About Menu");
        }

        private void AboutAction()
        {
            AboutWindow showAbout = new AboutWindow();
            showAbout.ShowDialog();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GetViewScreen();
            map1.AdjustSize(vWidth, vHeight);
        }
        private void SetHotSpotButtons()
        {
            mHotSpotButtons.SetupHotSpotButtons();
        }

        private void TeleportSpy(Location aFromLoc, Location aToLoc, SpyItem aSpy) { map1.TeleportSpy(aFromLoc, aToLoc, aSpy); }
        private void RemoveSpy(Location aFromLoc, SpyItem aSpy) { map1.RemoveSpy(aFromLoc, aSpy); }
        private void ResetSpyImage(Location aFromLoc, SpyItem aSpy) { map1.SetSpyImageAccordingtoMission(aFromLoc, aSpy); }

        /// <summary>
        /// slow mouse tracking, use minimal processing methods
        /// </summary>
        private void GameEngine(object sender, EventArgs e)
        {
            // Skips work if less than 10 ms have passed. With the 20 ms timer interval, almost
            // every tick passes.
            if ((DateTime.Now - mLastMoveAdjust).TotalMilliseconds > 10)
            {
                mLastMoveAdjust = DateTime.Now;
                map1.MousePositionCheck();
                string lNewHelpMessage = map1.GetHelpMessage();
                if (lNewHelpMessage == null) lNewHelpMessage = "";
                // Content is replaced only when the text changes, to avoid needless redraws on
                // every tick.
                if (lNewHelpMessage != helpMessage.Content.ToString())
                {
                    helpMessage.Content = lNewHelpMessage;
                }
            }
        }

        /// <summary>
        /// Setup main screen.
        /// </summary>
        /// <param name="aIsNewGame">true if part of new game, false if loaded game</param>
        /// <returns>true if the setup failed</returns>
        private bool SetupMainPanel(bool aIsNewGame)
        {
            // A new game can start only from the idle END_CHECKS state. Otherwise the window falls
            // back to the intro through ENDGAMELIST.
            if (aIsNewGame && Utility.mState != Utility.WaitState.END_CHECKS)
            {
                HandleWaitState(new WaitStateWithArgList(new WaitStateWithArg(Utility.WaitState.ENDGAMELIST)));
                return true; // fail 
            }
            // MainGrid replaces whatever EndGame or PreGame left in the panel.
            MainPanel.Children.Clear();
            MainPanel.Children.Add(MainGrid);
            WindowState = WindowState.Maximized;
            // Forces a layout pass so the grid's ActualWidth and ActualHeight values are current
            // before GetViewScreen reads them.
            UpdateLayout();
            GetViewScreen();
            map1.AdjustSize(vWidth, vHeight);
            // The eight buttons are wrapped once, and the list is bound to map1.
            if (mHotSpotButtons == null)
                mHotSpotButtons = new HotSpotButtonList(new List<HotSpotButton>{
                 hotButton1,hotButton2,hotButton3,
                 hotButton4,hotButton5,
                 hotButton6,hotButton7,hotButton8}, map1);
            return false; // success
        }

        private bool PreGame(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            MainPanel.Children.Clear();
            // Shows the intro message in place of any previous content.
            MainPanel.Children.Add(IntroMessage);
            Utility.SecureRnd(10);
            return false; // NextActionList already updated
        }

        public void StartNewGame()
        {
            // Stops the timer and clears old sprites before map1.Init builds the new map.
            ClearPreviousRectangles();
            bool lUseVariations = true;
            // map1 receives HandleWaitState so it can start wait-state chains, for example after
            // spy animation.
            map1.Init(this, HandleWaitState, lUseVariations, SetHotSpotButtons);
            map1.SetBackground();
            SetMenuEnable(true);
            List<String> introMsgs = Utility.Work.Variations.GameIntroScreen();
            mHotSpotButtons.SetupHotSpotButtons();
            ResultBox.Show("Start New Game", introMsgs);
            // Uses the same reset arguments as EndTurnState, so spy missions are set up the same
            // way on turn 0.
            Utility.Work.Locations.ResetInvalidSpies(false, true);
            Utility.Work.Events.SetTeleportRtn(TeleportSpy, RemoveSpy);

            // Events due on the starting turn write to a new list, which is shown only if
            // something happened.
            mEndOfTurnMessages = new List<ResultLine>();
            CheckEvents();
            if (mEndOfTurnMessages.Count > 0)
            {
                mEndOfTurnMessages.RemoveAll(x => x.Text.Length < 1);
                ShowTurnEvents("Events", mEndOfTurnMessages);
            }

            mHotSpotButtons.SetupHotSpotButtons();
            // Must follow the map setup above, as its existing comment says.
            map1.CreateGlowCraterImage(); // this needs to occur after reading examsg.txt
            Utility.Work.Locations.RemoveUnusedFromCanvas(map1.gc);
            // The timer starts last, once the map, buttons and events are ready.
            gameTimer.Start();
        }

        private void ShowTurnEvents(string aHdr, List<ResultLine> aEndOfTurnMessages)
        {
            // Uses a fixed 1600 by 900 box with a bold 24-point Arial font for every turn report.
            ResultBox.ShowFormatted(aHdr, false, 1600, 900,
                               new Font("Arial", 24, System.Drawing.FontStyle.Bold), null, aEndOfTurnMessages);
        }

        /// <summary>
        /// Check if an event needs to be shown, and funnel it.
        /// </summary>
        private void CheckEvents()
        {
            // Only special user prompted events are handle here. Rest in Events.CheckEvents
            foreach (EventItem ei in Utility.Work.Events.TheListValue)
            {
                // Only uncompleted events scheduled for the current turn are considered.
                if (ei.CompletedValue) continue;
                if (Utility.Work.mTurn != ei.TurnValue) continue;
                switch (ei.ETypeValue)
                {
                    case EventItem.EType.DIAMOND:
                        // DIAMOND is offered only to the friendly side. Other sides' copies
                        // are skipped without being marked completed.
                        if (ei.ESideValue != Side.US) continue;
                        DiamondWindow diamondWindow = new DiamondWindow();
                        diamondWindow.CenterInScreen();
                        // ShowDialog returns a nullable bool, so a closed dialog counts as
                        // declined. An accepted offer is left uncompleted here and still pending
                        // when Events.CheckEvents runs below.
                        if (diamondWindow.ShowDialog() != true)
                            ei.CompletedValue = true; // only one chance
                        break;
                }
            }
            // Events.CheckEvents handles the other events and calls back into the promote,
            // evaluate and train methods here when it needs them.
            Utility.Work.Events.CheckEvents(map1.gc, mEndOfTurnMessages, map1.mOngoingCraters, this, ChoosePromoteSpy, EvaluateSpy, ChooseTrainSpy);
        }

        private void ChooseTrainSpy(RectCanvas aCanvas, EventItem ei, List<ResultLine> aSummaryMsgs)
        {
            // The player picks a US or NATO spy. IsTrainOkToExit decides whether the choice is
            // accepted.
            HallOfFameWindow hof = new HallOfFameWindow();
            hof.Init(Side.US, Side.NATO, map1, IsTrainOkToExit, aSummaryMsgs, "Click on a character to re-train");
            hof.CenterInScreen();
            hof.ShowDialog();
            SpyItem si = hof.ChosenSpy;
            // No spy chosen means the training is skipped and no message is added.
            if (si == null) { return; }

            SpecialtyWindow ssw = new SpecialtyWindow();
            ssw.Init(si, aSummaryMsgs);
            ssw.CenterInScreen();
            ssw.ShowDialog();
            // Training changes only the specialty; the experience level stays the same.
            si.Specialty = ssw.SelectedSpecialty;
            aSummaryMsgs.Add(new ResultLine(si.NameValue + " trained to specialty " + si.Specialty, Brushes.Green));
        }

        private bool IsTrainOkToExit(object arg, List<ResultLine> aSummaryMsgs)
        {
            SpyItem si = arg as SpyItem;
            if (si == null)
            {
                ResultBox.ShowError("No spy selected to promote!");
                return false;
            }
            // Only spies at level 2 or higher can be re-trained.
            if (si.ExpLevel < 2)
            {
                ResultBox.ShowError("Spy '" + si.NameValue + "' must be at least level 2.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Surprise promotion for two spies
        /// </summary>
        private void EvaluateSpy(RectCanvas aCanvas, EventItem ei, List<ResultLine> aSummaryMsgs)
        {
            List<SpyItem> lFriendlyOfType, lEnemyOfType;
            // US and SOVIET events promote within that pair, and all other sides promote
            // within NATO and WARSAWPACT. Only a US event shows the specialty dialog.
            if (ei.ESideValue == Side.US || ei.ESideValue == Side.SOVIET)
            {
                lFriendlyOfType = GetPromotionCandidates(Utility.Work.Locations.GetAllSpiesOfSide(Side.US));
                lEnemyOfType = GetPromotionCandidates(Utility.Work.Locations.GetAllSpiesOfSide(Side.SOVIET));
            }
            else
            {
                lFriendlyOfType = GetPromotionCandidates(Utility.Work.Locations.GetAllSpiesOfSide(Side.NATO));
                lEnemyOfType = GetPromotionCandidates(Utility.Work.Locations.GetAllSpiesOfSide(Side.WARSAWPACT));
            }
            // Each group gets at most one promotion per event, and only if it has a ready
            // candidate.
            if (lFriendlyOfType.Count > 0)
            {
                // The friendly pick shows the specialty dialog only for a US event. The full
                // result line is shown either way.
                SelectCandidate(lFriendlyOfType, ei.ESideValue == Side.US, true, aSummaryMsgs);
            }
            if (lEnemyOfType.Count > 0)
            {
                // The enemy pick gets a random specialty and only a short "promoted" line.
                SelectCandidate(lEnemyOfType, false, false, aSummaryMsgs);

            }
        }

        private List<SpyItem> GetPromotionCandidates(List<SpyItem> aPromoList)
        {
            List<SpyItem> lResults = new List<SpyItem>();

            foreach (SpyItem si in aPromoList)
            {
                // Level 3 is the top level, so spies already there are never candidates.
                if (si.ExpLevel >= 3) continue;

                if (si.IsReadyToPromote())
                {
                    lResults.Add(si);
                }
            }
            return lResults;
        }

        private void SelectCandidate(List<SpyItem> demoCandidates, bool aShowSpecialtyScreen, bool aShowResult, List<ResultLine> aSummaryMsgs)
        {
            // Every candidate loses points, the later winner included, before the random pick.
            DropAllExperiencePoints(demoCandidates); // If match, then player is supporting more than one spy for this chance.
            // Next(Count) returns an index from 0 to Count minus 1, so each candidate has the same
            // chance.
            SpyItem si = demoCandidates[Utility.rnd.Next(demoCandidates.Count)];
            si.ExpLevel++;
            // The winner's points go to zero, whatever the reduction above left.
            si.ExpPoints = 0; // the random agent getting a promotion is just out of the blue
            if (aShowSpecialtyScreen)
            {
                SpecialtyWindow ssw = new SpecialtyWindow();
                ssw.Init(si, aSummaryMsgs);
                ssw.CenterInScreen();
                ssw.ShowDialog();
                si.Specialty = ssw.SelectedSpecialty;
            }
            else
            {
                si.Specialty = SpyItem.GetRandomSpecialty();
            }
            if (aShowResult)
                aSummaryMsgs.Add(new ResultLine(si.SideValue + " spy " + si.NameValue + " promoted to level " + si.ExpLevel +
                    ", with specialty " + si.Specialty, Brushes.Green));
            else
                aSummaryMsgs.Add(new ResultLine(si.SideValue + " spy " + si.NameValue + " promoted", Brushes.Green));
        }

        private void DropAllExperiencePoints(List<SpyItem> demoCandidates)
        {
            foreach (SpyItem lSpy in demoCandidates)
            {
                // Level 2 spies keep 75 percent and the others keep 66 percent, truncated to an
                // integer. Example: 100 points at level 2 become 75, and 10 points at level 1
                // become 6.
                if (lSpy.ExpLevel == 2)
                    lSpy.ExpPoints = (int)(lSpy.ExpPoints * 0.75);
                else
                    lSpy.ExpPoints = (int)(lSpy.ExpPoints * 0.66);
            }
        }

        private void ChoosePromoteSpy(RectCanvas aCanvas, EventItem ei, List<ResultLine> aSummaryMsgs)
        {
            HallOfFameWindow hof = new HallOfFameWindow();
            hof.Init(Side.US, Side.NATO, map1, IsPromoOkToExit, aSummaryMsgs, "Click on a character to promote");
            hof.CenterInScreen();
            hof.ShowDialog();
            SpyItem lSpy = hof.ChosenSpy;
            if (lSpy == null) { return; }
            // IsPromoOkToExit refuses levels above 2, so the level after this increment is at most
            // 3.
            lSpy.ExpLevel++;
            SpecialtyWindow ssw = new SpecialtyWindow();
            ssw.Init(lSpy, aSummaryMsgs);
            ssw.CenterInScreen();
            ssw.ShowDialog();
            lSpy.Specialty = ssw.SelectedSpecialty;
            aSummaryMsgs.Add(new ResultLine(lSpy.NameValue + " promoted to level " + lSpy.ExpLevel +
                    ", with specialty " + lSpy.Specialty, Brushes.Green));

        }

        private bool IsPromoOkToExit(object arg, List<ResultLine> aSummaryMsgs)
        {
            SpyItem lSpy = arg as SpyItem;
            if (lSpy == null)
            {
                ResultBox.ShowError("No spy selected to promote!");
                return false;
            }
            // Refuses spies already above level 2, which keeps the top level at 3.
            if (lSpy.ExpLevel > 2)
            {
                ResultBox.ShowError("Spy '" + lSpy.NameValue + "' is already at maximum level.");
                return false;
            }
            return true;
        }
        private void ClearPreviousRectangles()
        {
            // Stopping the timer here is why both StartNewGame and LoadGameAction start it again
            // afterwards.
            if (gameTimer != null) gameTimer.Stop();
            // Walks backwards so that RemoveAt does not shift children that have not been checked
            // yet.
            for (int i = map1.gc.Children.Count - 1; i >= 0; i--)
            {
                Rectangle lRect = map1.gc.Children[i] as Rectangle;
                // The rectangle named background is kept. Children other than rectangles, lines
                // and images are kept too.
                if (lRect != null && lRect.Name != "background")
                {
                    map1.gc.Children.RemoveAt(i);
                    continue;
                }
                Line lLine = map1.gc.Children[i] as Line;
                if (lLine != null)
                {
                    map1.gc.Children.RemoveAt(i);
                    continue;
                }
                Image lIm = map1.gc.Children[i] as Image;
                if (lIm != null)
                {
                    map1.gc.Children.RemoveAt(i);
                    continue;
                }
            }
        }
        private void GetViewScreen()
        {
            // Only the three star columns and rows that map1 spans are summed. The Auto columns
            // and rows around them, holding the buttons and help bar, are excluded. Before the
            // first layout pass these widths are 0, so SetupMainPanel calls UpdateLayout first.
            double lW1 = MainGrid.ColumnDefinitions[1].ActualWidth;
            double lW2 = MainGrid.ColumnDefinitions[2].ActualWidth;
            double lW3 = MainGrid.ColumnDefinitions[3].ActualWidth;
            // Truncated to whole pixels before being passed to map1.AdjustSize.
            vWidth = (int)(lW1 + lW2 + lW3);

            double lH1 = MainGrid.RowDefinitions[1].ActualHeight;
            double lH2 = MainGrid.RowDefinitions[2].ActualHeight;
            double lH3 = MainGrid.RowDefinitions[3].ActualHeight;
            vHeight = (int)(lH1 + lH2 + lH3);
        }
    }
}
