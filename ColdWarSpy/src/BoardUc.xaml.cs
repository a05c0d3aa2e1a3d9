/*
 * Hosts the scrollable game board: a canvas gc over which a large background shape is panned, with
 * location, spy and field-team sprites and the crater and wave animations kept aligned to it. Init
 * loads the scenario into the shared Utility.Work state and fills the locations onto the canvas.
 * After that, a left click finds the rectangle under the mouse, checking spies first, then field
 * teams, then locations, and opens the matching modal dialog. When the dialog closes, the
 * location's sprites are refilled and repositioned, the hot-spot callback runs and unused shapes
 * are removed. The public MousePositionCheck pans the background when the cursor is near a canvas
 * edge, unless EnableScroll has been cleared by an open mission-setup dialog.
 */
#nullable enable
using ColdWarSpyLib;
using BattlegroupLib;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using static ColdWarSpyLib.SpyItem;
using WpfGameLib;
using CommonLib;
using static ColdWarSpyLib.Utility;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for BoardUc.xaml
    /// </summary>
    public partial class BoardUc : UserControl
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Cleared while a mission-setup dialog is open so MousePositionCheck does not pan the map
        /// beneath it, and set again after the dialog closes.
        /// </summary>
        private bool EnableScroll = true;

        /// <summary>
        /// One brush is kept for the control; SetBackground replaces its ImageSource on each call.
        /// </summary>
        private ImageBrush backgroundSprite = new ImageBrush();

        public String mCountry;

        Window mWindow;

        /// <summary>
        /// Animations pinned to map points; AdjustPositionFromMap moves them with the map, and
        /// CreateGlowCraterImage clears them before adding new ones.
        /// </summary>
        public PointSasiList mOngoingCraters;
        public PointSasiList mOngoingWaves;

        /// <summary>
        /// Optional callback run after every dialog closes; a null value is tolerated.
        /// </summary>
        Action mSetHotSpotButtons;

        //--------------------------------------------------------------------------------

        public BoardUc()
        {
            // Must come first, because background and gc are created by the XAML and are used by
            // the next lines.
            InitializeComponent();
            BackgroundHolder.Init(background);
            gc.Focus();
            mCountry = "Unknown";
            mOngoingCraters = new PointSasiList();
            mOngoingWaves = new PointSasiList();

            gc.MouseLeave += Gc_MouseLeave;
            gc.MouseMove += Gc_MouseMove;
            gc.MouseLeftButtonUp += Gc_MouseLeftButtonUp;
        }

        //--------------------------------------------------------------------------------

        public void Init(Window aWindow, Action<object> aHandleWaitState, bool aRandomizeGame, Action aSetHotSpotButtons)
        {
            mWindow = aWindow;

            // Stored before the scenario loads, so the callback is in place even if loading fails
            // below.
            InitRoutines(aSetHotSpotButtons);

            // Replaces the shared working state; every later lookup through Utility.Work.Locations
            // depends on this load succeeding.
            Utility.Work = new WorkingValues();
            // On failure an error box is shown and the location fill is not attempted.
            if (!Utility.Work.ReadFile(@"Scenarios\scn.xml", aRandomizeGame))
            {
                ResultBox.ShowError("BoardUc.Init: Read scn.xml failed");
                return;
            }

            // aHandleWaitState is passed through to Fill; the log line below is written only when
            // both steps succeed.
            if (!Utility.Work.Locations.Fill(gc, aHandleWaitState))
            {
                ResultBox.ShowError("BoardUc.Init: Fill locations failed");
                return;
            }

            gc.Logit(LogLevel.Info, "", "Init:");
        }

        public void InitRoutines(Action aSetHotSpotButtons)
        {
            this.mSetHotSpotButtons = aSetHotSpotButtons;
        }

        //--------------------------------------------------------------------------------

        private void Gc_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void MouseMoveAction(Object arg1)
        {
            if (! (arg1 is Point?))
            {
                ResultBox.ShowError("MouseMoveAction: null argument");
                return;
            }
        }

        //--------------------------------------------------------------------------------

        private void Gc_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        //--------------------------------------------------------------------------------

        private void Gc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hands the click position, relative to this control, to the wrapper as its single
            // argument, together with the two labels.
            WglUtility.Arg1ExceptionLogging(LeftButtonUpAction, e.GetPosition(this), "Gc_MouseLeftButtonUp", "Left Mouse Click");
        }

        private void LeftButtonUpAction(object arg1)
        {
            // The wrapper passes a boxed Point; any other value, including null, shows an error
            // and stops here.
            if (!(arg1 is Point?))
            {
                ResultBox.ShowError("LeftButtonUpAction: null argument");
                return;
            }
            // While IgnoreEvents is true, clicks are dropped without any lookup.
            if (IgnoreEvents == true)
            {
                return;
            }
            // The hit test reads the mouse position again instead of using the Point argument.
            Rectangle? clickedRect = Utility.GetRectangleAtMousePosition(gc, Mouse.GetPosition(this));
            if (clickedRect != null)
            {
                SpriteClick(clickedRect);
                return;
            }
        }

        /// <summary>
        /// The lookup order decides which dialog opens: spies first, then field teams, then
        /// locations, and a name that matches none does nothing. US spies and orderable allies open
        /// the city window unless they are objectives; every other spy opens its card window.
        /// </summary>
        private void SpriteClick(Rectangle sprite)
        {
            SpyItem? spy = Utility.Work.Locations.GetSpyByImageRectName(sprite.Name);
            if (spy != null)
            {
                if (spy.SideValue == ColdWarSpyLib.Utility.Side.US || spy.IsOrderableAlly())
                {
                    if (!spy.IsObjective())
                     {
                        MissionUpdate(gc, spy);
                        return;
                    }
                }
                CardWindow.CreateDialog(spy);
                return;
            }
            Location? foundLoc;
            FieldTeam ft = Utility.Work.Locations.GetTeamByImageRectName(sprite.Name, out foundLoc);
            // Only democratic teams open mission setup; any other team falls through to the
            // location lookup under the same sprite name.
            if (ft != null && ft.IsDemocratic())
            {
                MissionUpdate(gc, ft);
                return;
            }
            Location loc = Utility.Work.Locations.GetByTaggedName(sprite.Name);
            if (loc != null)
            {
                MissionUpdate(gc, loc);
                return;
            }
        }

        /// <summary>
        /// Builds battle groups for the whole location and shows mission setup modally. ShowDialog
        /// blocks, so the sprite refresh steps run only after the player closes the dialog.
        /// </summary>
        private void MissionUpdate(RectCanvas gc, Location loc)
        {
            loc.ResetInvalidSpies(false, false);
            List<BattleGroup> grps = BattleGroup.SetupBattleGroups(loc, false, false);
            MissionSetupWindow dlg = new MissionSetupWindow(loc, grps, false, false);
            dlg.CenterInScreen();
            EnableScroll = false;

            dlg.ShowDialog();

            // Refilling before repositioning lets newly created team sprites be placed against the
            // current map offset.
            loc.ClearRefillTeamSprites(gc);
            loc.AdjustPositionFromMap(gc);

            if (mSetHotSpotButtons != null)
            {
                mSetHotSpotButtons();
            }

            // Shapes no longer used after the dialog are dropped from the canvas, after which edge
            // scrolling is turned back on.
            Utility.Work.Locations.RemoveUnusedFromCanvas(gc);
            EnableScroll = true;
        }

        /// <summary>
        /// Follows the same sequence as the location overload, but the team's location is found
        /// from its sprite, and the battle groups are narrowed to those led by this team's leader.
        /// </summary>
        private void MissionUpdate(RectCanvas gc, FieldTeam aFt)
        {
            Location loc = Utility.Work.Locations.GetLocationByTeamImageRect(aFt.FieldImageRect);
            if (loc == null)
            {
                // An error is shown if no location owns the team's sprite, and no dialog opens.
                ResultBox.ShowError("Unable to find FieldImageRect '" + aFt.FieldImageRect.TaggedName + "'");
                return;
            }

            loc.ResetInvalidSpies(false, false);
            List<BattleGroup> grps = BattleGroup.SetupBattleGroups(loc, false, false);
            ReduceBgToThisTeam(grps, aFt);
            MissionSetupWindow dlg = new MissionSetupWindow(loc, grps, false, false);
            dlg.CenterInScreen();
            EnableScroll = false;

            dlg.ShowDialog();

            loc.ClearRefillTeamSprites(gc);
            loc.AdjustPositionFromMap(gc);

            if (mSetHotSpotButtons != null)
            {
                mSetHotSpotButtons();
            }

            Utility.Work.Locations.RemoveUnusedFromCanvas(gc);
            EnableScroll = true;
        }

        /// <summary>
        /// Opens the city window for one spy. Unlike the other overloads, it leaves EnableScroll
        /// unchanged, so edge scrolling stays active while the window is open.
        /// </summary>
        public void MissionUpdate(RectCanvas gc, SpyItem aSpy)
        {
            Location loc = Utility.Work.Locations.GetSpyLocation(aSpy.NameValue);
            CityWindow dlg = new CityWindow(loc, aSpy);
            dlg.CenterInScreen();
            dlg.ShowDialog();

            loc.ClearRefillTeamSprites(gc);
            loc.AdjustPositionFromMap(gc);

            if (mSetHotSpotButtons != null)
            {
                mSetHotSpotButtons();
            }

            Utility.Work.Locations.RemoveUnusedFromCanvas(gc);
        }

        //--------------------------------------------------------------------------------

        private void AdjustPosition(Int32 aXInc, Int32 aYInc, double aXMin, double aXMax, double aYMin, double aYMax)
        {
            double orgX;
            double orgY;
            // Reads the background's current offset inside the canvas; the callers pass 0 as the
            // upper bounds, so offsets stay at or below zero.
            RectCanvas.GetPosition(background, out orgX, out orgY);

            double adjXMin, newX, newY;

            // The left bound rises by up to 2000, depending on the vertical offset. For example,
            // orgY -500 gives ySizeAdj 1500, so adjXMin = aXMin + 1500; orgY -2000 or lower adds
            // 0, and orgY 0 adds 2000.
            double ySizeAdj = Utility.Clamp<Double>(2000 + orgY, 0, 2000);
            adjXMin = aXMin + ySizeAdj;

            newX = Utility.Clamp<Double>(orgX + aXInc, adjXMin, aXMax);
            newY = Utility.Clamp<Double>(orgY + aYInc, aYMin, aYMax);
            // Skips both the move and the sprite reposition when clamping left the offset
            // unchanged, as happens when the map is already at an edge.
            if ((Math.Abs(newX - orgX) < 0.1) && (Math.Abs(newY - orgY) < 0.1))
            {
                return;
            }
            RectCanvas.SetPosition(background, newX, newY);
            // Sprites follow the background so they stay on their map spots.
            AdjustPositionFromMap();
        }

        /// <summary>
        /// Jumps the map to the absolute offset (aX, aY). The bounds match those of
        /// MousePositionCheck: the background may shift until only a 20-unit strip of canvas is
        /// left uncovered on the right or bottom, and no further than 0 on the left or top.
        /// </summary>
        public void AdjustToPosition(Int32 aX, Int32 aY)
        {
            double orgX;
            double orgY;
            RectCanvas.GetPosition(background, out orgX, out orgY);

            double adjXMin, xMin, xMax, newX, yMin, yMax, newY;
            xMin = (background.Width * -1) + gc.Width - 20;
            xMax = 0;
            yMin = (background.Height * -1) + gc.Height - 20;
            yMax = 0;

            // Unlike AdjustPosition, the x bound here is based on the requested aY rather than the
            // current offset, and the position is set even when it does not change.
            double ySizeAdj = Utility.Clamp<Double>(2000 + aY, 0, 2000);
            adjXMin = xMin + ySizeAdj;

            newX = Utility.Clamp<Double>(aX, adjXMin, xMax);
            newY = Utility.Clamp<Double>(aY, yMin, yMax);
            RectCanvas.SetPosition(background, newX, newY);
            AdjustPositionFromMap();
        }

        /// <summary>
        /// Repositions the craters, the waves and all location sprites against the current
        /// background offset.
        /// </summary>
        public void AdjustPositionFromMap()
        {
            mOngoingCraters.AdjustPositionFromMap(gc);
            mOngoingWaves.AdjustPositionFromMap(gc);
            Utility.Work.Locations.AdjustPositionFromMap(gc);
        }

        /// <summary>
        /// Only resizes the canvas; the scroll bounds and the 30-unit edge bands read these sizes
        /// on their next use.
        /// </summary>
        internal void AdjustSize(int vWidth, int vHeight)
        {
            gc.Width = vWidth;
            gc.Height = vHeight;
        }

        public void MousePositionCheck()
        {
            int vXadj;
            int vYadj;
            // Each qualifying call moves the map 10 units per axis. For example, the mouse in the
            // top-left corner gives (1, 1), so the background shifts by +10, +10 and more of its
            // top-left comes into view.
            if (EnableScroll && AdjustmentByMouseQuadrant(out vXadj, out vYadj))
            {
                AdjustPosition(10 * vXadj, 10 * vYadj, (background.Width*-1) + gc.Width - 20, 0,  (background.Height*-1) +                   gc.Height - 20, 0);
            }
        }

        /// <summary>
        /// Splits the canvas into 30-unit edge bands, testing the corners before the plain edges so
        /// that a corner gives a diagonal. A value of +1 moves the background right or down, which
        /// happens when the mouse is near the left or top. Outside the canvas, or in the centre, it
        /// returns false with both values zero.
        /// </summary>
        private Boolean AdjustmentByMouseQuadrant(out Int32 xAdj, out Int32 yAdj)
        {
            Point mouseAt = Mouse.GetPosition(this);
            xAdj = 0;
            yAdj = 0;

            if (mouseAt.X < 0 || mouseAt.X >= gc.Width ||
                mouseAt.Y < 0 || mouseAt.Y >= gc.Height)
            {
                return false;
            }

            if (mouseAt.X < 30 && mouseAt.Y < 30)                 // Left top
            {
                xAdj = 1;
                yAdj = 1;
                return true;
            }

            if (mouseAt.X >= gc.Width - 30 && mouseAt.Y < 30)      // Right top
            {
                xAdj = -1;
                yAdj = 1;
                return true;
            }

            if (mouseAt.X < 30 && mouseAt.Y >= gc.Height - 30)      // Left bottom
            {
                xAdj = 1;
                yAdj = -1;
                return true;
            }

            if (mouseAt.X >= gc.Width - 30 && mouseAt.Y >= gc.Height - 30)      // Right bottom
            {
                xAdj = -1;
                yAdj = -1;
                return true;
            }

            if (mouseAt.X < 30)                 // Left
            {
                xAdj = 1;
                yAdj = 0;
                return true;
            }

            if (mouseAt.X >= gc.Width - 30)      // Right
            {
                xAdj = -1;
                yAdj = 0;
                return true;
            }

            if (mouseAt.Y >= 0 && mouseAt.Y < 30)                 // Top
            {
                xAdj = 0;
                yAdj = 1;
                return true;
            }

            if (mouseAt.Y >= gc.Height - 30 && mouseAt.Y < gc.Height)             // Bottom
            {
                xAdj = 0;
                yAdj = -1;
                return true;
            }

            xAdj = 0;
            yAdj = 0;
            return false;
        }

        public void SetBackground()
        {
            // Loaded from the application's resources through a pack URI; each call builds a new
            // BitmapImage.
            backgroundSprite.ImageSource = new BitmapImage(new Uri(@"pack://application:,,,/images/half2MERIS_mosaic_of_Europe.jpg"));
            background.Fill = backgroundSprite;
        }

        //--------------------------------------------------------------------------------

        public string? GetHelpMessage()
        {
            // Returns null when no rectangle is under the cursor.
            Point mouseAt = Mouse.GetPosition(this);
            Rectangle? clickedRect = Utility.GetRectangleAtMousePosition(gc, mouseAt);
            if (clickedRect == null)
            {
                return null;
            }
            return GetHelpMessageForSprite(clickedRect);
        }

        /// <summary>
        /// Follows the SpriteClick lookup order, but summarises spies of any side. Teams are
        /// summarised only if democratic, or communist at a location with a mad scientist; other
        /// teams fall through to the location and flag lookups.
        /// </summary>
        private string? GetHelpMessageForSprite(Rectangle? sprite)
        {
            SpyItem? spy = Utility.Work.Locations.GetSpyByImageRectName(sprite.Name);
            if (spy != null)
            {
                return spy.GetSummary();
            }
            Location ? foundLoc;
            FieldTeam ft = Utility.Work.Locations.GetTeamByImageRectName(sprite.Name, out foundLoc);
            if (ft != null)
            {
                if (ft.IsDemocratic() || (foundLoc.HasMadScientist() && ft.IsCommunist()))
                {
                    return ft.GetSummary(foundLoc);
                }
            }
            Location loc = Utility.Work.Locations.GetByTaggedName(sprite.Name);
            if (loc != null)
            {
                return loc.GetSummary(true);
            }

            // Flag sprites carry a flag_ prefix and are looked up separately; a flag name with no
            // matching location gives unknown.
            if (sprite.Name.StartsWith("flag_"))
            {
                loc = Utility.Work.Locations.GetByFlagTaggedName(sprite.Name);
                if (loc == null)
                {
                    return "unknown";
                }
                else
                {
                    return "Location owned by " + loc.Owner;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the spy off the old location, resets its mission to NONE and OffReadiness to 0,
        /// then adds it to the destination. If its image is then missing from the canvas, it is
        /// added at 0, 0.
        /// </summary>
        public void TeleportSpy(Location aFromLoc , Location aToLoc, SpyItem aSpy)
        {
            aSpy.RemovedKilledSpy(gc, aFromLoc);
            aSpy.MissionValue = MissionType.NONE;
            aSpy.OffReadiness = 0;
            aToLoc.AddExistingSpy(gc, aSpy, true);
            if (gc.FindShape(aSpy.ImageRect.TaggedName, true) == null)
            {
                string vErr;
                aSpy.ImageRect.AddAnimationToCanvas(gc, aSpy.ImageRect.Name, 0,0, null, out vErr);
            }
            return;
        }

        /// <summary>
        /// Uses the same removal step that TeleportSpy runs first, with no destination.
        /// </summary>
        public void RemoveSpy(Location aFromLoc, SpyItem aSpy)
        {
            aSpy.RemovedKilledSpy(gc, aFromLoc);
            return;
        }

        /// <summary>
        /// Passes this board's canvas to the location, which updates the spy's image.
        /// </summary>
        public void SetSpyImageAccordingtoMission(Location aFromLoc, SpyItem aSpy)
        {
            aFromLoc.SetSpyImageAccordingtoMission(aSpy, gc);
        }

        /// <summary>
        /// Filters the list in place, walking backwards so that RemoveAt never shifts indices not
        /// yet visited, and keeps only groups whose attacker has the team's leader name. A null
        /// team, or a team without a leader, leaves the list unchanged.
        /// </summary>
        public static void ReduceBgToThisTeam(List<BattleGroup> grps, FieldTeam aFt)
        {
            string? vLeader = aFt?.GetLeader()?.NameValue;
            if (vLeader == null)
            {
                return;
            }
            for (Int32 vBgIx = grps.Count - 1; vBgIx >= 0; vBgIx--)
            {
                if ( grps[vBgIx].Attacker.GetLeaderName() != vLeader)
                {
                    grps.RemoveAt(vBgIx);
                }
            }
        }

        //--------------------------------------------------------------------------------

        public void CreateGlowCraterImage()
        {
            // Old craters and waves are cleared before new ones are added, but only when at least
            // one crater exists.
            if (mOngoingCraters.Count > 0)
            {
                mOngoingCraters.RemoveAllFromCanvas(gc);
                mOngoingWaves.RemoveAllFromCanvas(gc);
            }

            string err;

            SpriteAnimatedSequenceImage craterAnimation = new SpriteAnimatedSequenceImage(@"Images/craterSheet.png", "Images/crater1.png", "crater", 4, 8, new TimeSpan(0, 0, 0, 4), 100, -1, true);
            Point pt = new Point(340, 520);
            // The crater is added at a fixed map point; any failure is reported through err.
            mOngoingCraters.AddPointSasi(gc, pt, craterAnimation, craterAnimation.Name, out err);

            // If the crater fails, the wave is never created.
            if (err != null)
            {
                ResultBox.ShowError("CreateGlowCraterImage: AddPointSasi(crater) returned err: " + err);
                return;
            }

            SpriteAnimatedSequenceImage waveAnimation = new SpriteAnimatedSequenceImage(@"Images/waveSheet.png", "Images/wave1.png", "wave", 4, 4, new TimeSpan(0, 0, 0, 4), 100, -1, false);
            Point ptw = new Point(3821, 1784);
            mOngoingWaves.AddPointSasi(gc, ptw, waveAnimation, waveAnimation.Name, out err);
            // A wave failure is reported the same way; the crater added above stays in place.
            if (err != null)
            {
                ResultBox.ShowError("CreateGlowCraterImage: AddPointSasi(waves) returned err: " + err);
                return;
            }
        }
    }
}
