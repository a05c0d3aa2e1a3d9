/*
 * Shows one mission on a canvas. Init copies the attacking combat group into new display spies on
 * the canvas and lays them out left or right by side, with the target in the middle. It also
 * places a ComboBox of result messages and sets up the location, mission and commence buttons.
 * Mouse clicks on a sprite open a card or city dialog, and the commence button toggles the group's
 * attack flags. The click handlers depend on mAttacker, mLocation and the callbacks stored by
 * Init, so Init must run before any click is handled.
 */
namespace ColdWarSpy
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BattlegroupLib;
    using CommonLib;
    using ColdWarSpyLib;
    using System;
    using WpfGameLib;

    /// <summary>
    /// Interaction logic for MissionDisplayItemControl.xaml
    /// </summary>
    public partial class MissionDisplayItemControl : System.Windows.Controls.UserControl
    {
        #region Constructor
        /// <summary>
        /// Wires the canvas mouse handlers once. Result mode starts off until Init is given a log
        /// list.
        /// </summary>
        public MissionDisplayItemControl()
        {
            this.InitializeComponent();

            this.gc.Focus();

            this.gc.MouseLeave += new System.Windows.Input.MouseEventHandler(this.Gc_MouseLeave);
            this.gc.MouseMove += new System.Windows.Input.MouseEventHandler(this.Gc_MouseMove);
            this.gc.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.Gc_MouseLeftButtonUp);

            this.mIsResult = false;
            this.mCreateMissionWindows = null;
        }

        #endregion

        #region Enum

        /// <summary>
        /// Which horizontal slot the result ComboBox takes. NONE hides it.
        /// </summary>
        public enum ResultSide
        {
            LEFT, RIGHT, NONE
        }

        #endregion

        #region Event Handler for WinForm

        /// <summary>
        /// Returns a non-null string when the mouse is over a sprite, otherwise null.
        /// </summary>
        public string GetHelpMessage()
        {
            Point p = Mouse.GetPosition(this);

            System.Windows.Shapes.Rectangle rect = Utility.GetRectangleAtMousePosition(this.gc, p);

            // Only null versus non-null carries meaning; the returned text is a fixed marker, not
            // a message.
            return rect != null ? "foundSomething" : null;
        }

        #endregion

        #region Event

        /// <summary>
        /// Init can be called again on the same control. The rectangles and ComboBox from the
        /// previous call are removed first, so sprites and result boxes don't pile up on the
        /// canvas. The Name "id" + aId is read back by GetItemIndex through Substring(2); for
        /// example, aId 7 gives "id7", which parses back to 7.
        /// </summary>
        public void Init(int aId,
            BattlegroupLib.CombatGroup aAttacker, ColdWarSpyLib.Location aLoc,
            List<string> aLogMessages,
            Action aCreateMissionWindows, Action<bool, FieldTeam> aSetInitialGroups,
            Action<ColdWarSpyLib.Location> aLocationClick, Action aCallerClose, bool aIsOverview)
        {
            this.RemoveGcRectangles();

            this.Name = "id" + aId.ToString();
            // Later positioning writes AbsoluteLocation on these new SpyItem objects built by
            // CopyGroup, not on the members of aAttacker.
            this.mAttacker = this.CopyGroup(aAttacker, this.gc, aLoc);

            // A non-null list puts the control in result mode even when it is empty. Result mode
            // hides the commence button and disables the mission button.
            this.mIsResult = aLogMessages != null;
            this.mIsOverview = aIsOverview;
            
            this.mLocation = aLoc;
            this.mCallerClose = aCallerClose;
            this.mLocationClick = aLocationClick;
            this.mCreateMissionWindows = aCreateMissionWindows;
            this.mSetInitialGroups = aSetInitialGroups;

            // Setup Location button
            if( this.mLocation != null)
            {
                this.locationBtn.Content = "At " + this.mLocation.Name;
                this.locationBtn.Visibility = System.Windows.Visibility.Visible;
                // The location button is shown whenever there is a location, but it can only be
                // clicked in overview mode.
                this.locationBtn.IsEnabled = aIsOverview;
            }
            else
            {
                this.locationBtn.Visibility = System.Windows.Visibility.Hidden;
                this.locationBtn.Content = "";
            }

            // Figure out which side
            ColdWarSpyLib.SpyItem si = this.mAttacker?.GetLeader();

            // A democratic leader puts the results on the RIGHT and any other leader on the LEFT.
            // With no leader, a non-empty log gives LEFT, otherwise NONE. SetLbLocation later
            // forces NONE when not in result mode.
            if( si == null)
            {
                // If we don't have a leader to go off use log as indicator
                if (this.mIsResult && aLogMessages.Count > 0)
                {
                    this.mResultSide = ResultSide.LEFT;
                }
                else
                {
                    this.mResultSide = ResultSide.NONE;
                }
            }
            else
            {
                this.mResultSide = si.IsDemocratic() ? ResultSide.RIGHT : ResultSide.LEFT;
            }            

            // Create ComboBox
            this.mResultLb = new ComboBox()
            {
                Width = 310,
                Height = 28,
                FontSize = 16,
                FontWeight = FontWeights.DemiBold
            };

            // The box is added as a canvas child so that RemoveGcRectangles clears it on the next
            // Init.
            this.gc.Children.Add(this.mResultLb);

            // Load result box
            if (aLogMessages != null && aLogMessages.Count > 0)
            {
                // Add messages
                foreach (string mess in aLogMessages)
                {
                    this.mResultLb.Items.Add(mess);
                }

                // The first log message becomes the visible selection.
                this.mResultLb.Text = (aLogMessages.Count > 0) ? aLogMessages[0] : "None";

                this.mResultLb.Visibility = Visibility.Visible;
            }
            else
            {
                this.mResultLb.Text = "";
                this.mResultLb.Visibility = Visibility.Hidden;
            }

            // SetLbLocation needs mResultLb and mResultSide from above. The two button setters
            // read mIsResult, which is already set.
            this.SetLbLocation();
            // Passing true when the group is already attack-ready makes the button read "Cancel
            // Attack".
            this.SetCommenceButton(si, this.mAttacker?.IsAttackReady() == true);
            this.SetMissionLabel(si);

            // Draw participants
            this.DrawParticipants(true);
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift children that have not been visited yet.
        /// Only rectangles and ComboBoxes are removed; buttons and other children stay.
        /// </summary>
        private void RemoveGcRectangles()
        {
            for(int i = this.gc.Children.Count - 1; i >= 0; --i)
            {
                if( this.gc.Children[i] is System.Windows.Shapes.Rectangle)
                {
                    this.gc.Children.RemoveAt(i);
                }
                else if( this.gc.Children[i] is ComboBox)
                {
                    this.gc.Children.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// For example, RIGHT places the box at (550, 80) and LEFT at (50, 80).
        /// </summary>
        private void SetLbLocation()
        {
            if(!this.mIsResult)
            {
                this.mResultSide = ResultSide.NONE;
            }
            switch(this.mResultSide)
            {
                case ResultSide.LEFT:
                    Canvas.SetLeft(this.mResultLb, 50);
                    Canvas.SetTop(this.mResultLb, 80);
                    this.mResultLb.Visibility = System.Windows.Visibility.Visible;                    
                    break;

                case ResultSide.RIGHT:
                    Canvas.SetLeft(this.mResultLb, 550);
                    Canvas.SetTop(this.mResultLb, 80);
                    this.mResultLb.Visibility = System.Windows.Visibility.Visible;                    
                    break;

                case ResultSide.NONE:
                    this.mResultLb.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        private void DrawParticipants(bool aIsSetup)
        {
            // Determine whose groups we use
            CombatGroup cgUs;

            bool drawTarget = this.mAttacker?.Target != null;

            cgUs = this.mAttacker;

            // Draw ours
            if (cgUs != null)
            {
                // The side is taken from the first member. With no members it stays false, so
                // layout would start from the right slot, although only the target can then be
                // drawn.
                bool ourside = false;
                if( cgUs.Members.Count > 0)
                {
                    ourside = cgUs.Members[0].IsDemocratic();
                }
                this.DrawForce(cgUs, ourside, drawTarget, aIsSetup);
            }
        }

        /// <summary>
        /// Draw one side Target-1-2-3
        /// </summary>
        private void DrawForce(CombatGroup aCg, bool aIsDemocratic, bool drawTarget, bool aIsSetup)
        {
            // The democratic side starts at x = 300 and steps 110 to the left. The other side
            // starts at x = 500 and steps 110 to the right. The first member sits at y = 80 and
            // the rest at y = 100, while the target sits at (400, 60). For example, three
            // democratic members land at (300, 80), (190, 100) and (80, 100).
            int XDirection = -1;
            int targetX = 400, targetY = 60;
            int leftAttackerX = 300, leftAttackersY = 80;
            int rightAttackerX = 500, rightAttackersY = 80;

            int currentX = leftAttackerX;
            int currentY = leftAttackersY;

            if (!aIsDemocratic)
            {
                XDirection = 1;
                currentX = rightAttackerX;
                currentY = rightAttackersY;
            }

            // Draw target
            if (aCg.Target != null && drawTarget)
            {
                this.DrawSpy(aCg.Target, targetY, targetX);
            }

            // Prepare to draw Attackers
            int attackersX = currentX;
            int attackersY = currentY;

            // Draw Attackers
            bool isFirstPass = true;
            foreach (ColdWarSpyLib.SpyItem si in aCg.Members)
            {
                this.DrawSpy(si, attackersY, attackersX);
                if (isFirstPass)
                {
                    attackersY += 20;
                    isFirstPass = false;
                }

                attackersX += (XDirection>0) ? 110 : -110;
            }

        }

        /// <summary>
        /// AbsoluteLocation is recorded before the shape lookup, so it is updated even when no
        /// shape with that tagged name is found. The shape is then moved through the Canvas
        /// attached properties.
        /// </summary>
        private void DrawSpy(ColdWarSpyLib.SpyItem si, int aY, int aX)
        {
            // Set spy new position
            si.AbsoluteLocation = new Point(aX, aY);  // Remember new location!!!
            // Get spy's rectangle
            System.Windows.Shapes.Shape shape = this.gc.FindShape(si.ImageRect.TaggedName, true);
            if (shape == null)
            {
                return;
            }

            // Set new position
            Canvas.SetLeft(shape, aX);
            Canvas.SetTop(shape, aY);
        }

        /// <summary>
        /// Builds a display copy of the group. Each clone starts at (-500, -500), off the canvas,
        /// until DrawForce moves it. Members get their target flag from the location's spies, and
        /// the target clone always gets false. aLoc is dereferenced for each member, so it must be
        /// non-null whenever the group has members. A null group yields null, which the
        /// null-conditional calls in Init allow for.
        /// </summary>
        private CombatGroup CopyGroup(CombatGroup aGroup, WpfGameLib.RectCanvas gc, ColdWarSpyLib.Location aLoc)
        {
            CombatGroup cg;

            if (aGroup != null)
            {
                // Get Members
                ColdWarSpyLib.SpyList members = new SpyList();
                foreach (ColdWarSpyLib.SpyItem si in aGroup.Members)
                {
                    bool isTarget = aLoc.Spies.IsTargetByEnemy(si);
                    ColdWarSpyLib.SpyItem cloneSi = new SpyItem(gc, si, new Point(-500, -500), isTarget);
                    members.TheListValue.Add(cloneSi);
                }
                // Copy all details of the group to the display group
                cg = new CombatGroup(aGroup.Target != null ? new ColdWarSpyLib.SpyItem(gc, aGroup.Target, new Point(-500, -500), false) : null,
                    aGroup.Mission,
                    members.TheListValue,
                    aLoc);



            }
            else
            {
                cg = null;
            }

            return cg;
        }

        #endregion
       
        #region Internal methods

        /// <summary>
        /// Resizes only the canvas, not the control itself.
        /// </summary>
        internal void AdjustSize(int vWidth, int vHeight)
        {
            this.gc.Width = vWidth;
            this.gc.Height = vHeight;
        }

        #endregion

        #region Dependency Properties

        #endregion

        #region Private methods        

        private void locationBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only when Init found a location and ran in overview mode, because only
            // then is the button enabled.
            this.mLocationClick(this.mLocation);
        }

        private void Gc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Log all exception occurs during this process
            WglUtility.Arg1ExceptionLogging(this.LeftButtonUpAction, e.GetPosition(this), "Gc_MouseLeftButtonUp", "Left Mouse Click");
        }

        private void LeftButtonUpAction(object arg1)
        {

            // "as Point?" yields null for anything that is not a boxed Point.
            if ((arg1 as Point?).HasValue == false)
            {
                ResultBox.ShowError("LeftButtonUpAction: null argument");
                return;
            }

            // A global flag suppresses clicks while it is set.
            if (Utility.IgnoreEvents)
            {
                return;
            }

            Point p = Mouse.GetPosition(this);

            System.Windows.Shapes.Rectangle sprite = Utility.GetRectangleAtMousePosition(this.gc, p);
            if (sprite != null)
            {
                // Card Window will be opened
                this.ClickSprite(sprite);
            }
        }

        /// <summary>
        /// Matches the sprite Name "spy_" + IdValue against the members and then the target; a
        /// target match overrides a member match. Enemies and non-orderable allies get a read-only
        /// card. Our spies and orderable allies get a modal city window, and mCallerClose runs
        /// after it closes. Nothing happens for our spies when there is no location.
        /// </summary>
        private void ClickSprite(System.Windows.Shapes.Rectangle sprite)
        {
            ColdWarSpyLib.SpyItem touchedSpy = null;

            // Find the Spy Item
            foreach( ColdWarSpyLib.SpyItem si in this.mAttacker.Members)
            {
                if( "spy_" + si.IdValue == sprite.Name)
                {
                    touchedSpy = si;
                    break;
                }
            }

            if( this.mAttacker.Target != null && ("spy_" + this.mAttacker.Target.IdValue) == sprite.Name )
            {
                touchedSpy = this.mAttacker.Target;
            }

            if (touchedSpy == null)
            {
                return;
            }

            // Can't issue orders to enemy. You can see their cards if desired
            if (touchedSpy.SideValue != Utility.Side.US && !touchedSpy.IsOrderableAlly())
            {
                CardWindow.CreateDialog(touchedSpy);
            }
            else
            {
                if (mLocation != null)
                {

                    CityWindow cw = new CityWindow(mLocation, touchedSpy);
                    cw.CenterInScreen();
                    cw.ShowDialog();
                    this.mCallerClose();
                }
            }
        }

        private void Gc_MouseMove(object sender, MouseEventArgs e)
        {
            // Log all exception occurs during this process
            WglUtility.Arg1ExceptionLogging(this.MouseMoveAction, e.GetPosition(this), "Gc_MouseMove", "Mouse Move");
        }

        private void MouseMoveAction(object arg1)
        {
            if ((arg1 as Point?).HasValue == false)
            {
                ResultBox.ShowError("MouseMoveAction: null argument");
                return;
            }
        }

        private void Gc_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        // Issue Mission Commence Orders
        private void commenceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the attack: a group that is attack-ready is cancelled, otherwise it
            // commences. The current and original attack flags are both set. The leader needs
            // OffReadiness of at least 20, the same threshold SetCommenceButton uses to hide the
            // button; a readiness of 19 gives the error instead. mCallerClose runs after the
            // toggle.
            int index = -1;
            // Finds the owning control by walking up from the button, rather than assuming it is
            // this instance.
            MissionDisplayItemControl misDispItemControl = this.GetItemIndex(sender as System.Windows.Controls.Button, out index);

            if( misDispItemControl == null)
            {
                ResultBox.ShowError("Commence Button: can't determine which item");
                return;
            }

            SpyItem si = misDispItemControl.mAttacker?.GetLeader();
            if( si == null)
            {
                ResultBox.ShowError("Commence Button: can't find leader");
                return;
            }
            if( si.OffReadiness < 20)
            {
                ResultBox.ShowError("The leader needs at least 20% readiness to commence the mission.");
                return;
            }

            bool commence = !misDispItemControl.mAttacker.IsAttackReady();
            misDispItemControl.mAttacker.SetAllToDoAttack(commence);
            misDispItemControl.mAttacker.SetOriginalDoAttack(commence);
            this.SetCommenceButton(si, commence);

            this.mCallerClose();
        }

        /// <summary>
        /// With no leader, the group's mission is shown and the button is disabled. For TRAVEL the
        /// target is appended. The button is enabled only for a democratic leader outside result
        /// mode.
        /// </summary>
        private void SetMissionLabel(SpyItem aSpy)
        {
            // Nothing to do if spy does not exist
            if( aSpy == null)
            {
                this.missionBtn.Content = this.mAttacker?.Mission;
                this.missionBtn.IsEnabled = false;
                return;
            }
            bool isDemocratic = aSpy.IsDemocratic();

            this.missionBtn.Content = aSpy.MissionValue;
            if (aSpy.MissionValue == SpyItem.MissionType.TRAVEL)
            {
                this.missionBtn.Content += " " + aSpy.Target;
            }

            this.missionBtn.IsEnabled = isDemocratic && !this.mIsResult;
        }

        /// <summary>
        /// The button is hidden in result mode, with no leader, on a non-attack mission or when
        /// readiness is below 20. Otherwise it is visible only for a democratic leader, and aValue
        /// picks its text.
        /// </summary>
        private void SetCommenceButton(SpyItem aSpy, bool aValue)
        {
            // Nothing to do if spy does not exist or not on attack mission
            if( this.mIsResult || aSpy == null || !aSpy.IsAttackMission() || aSpy.OffReadiness < 20)
            {
                this.commenceBtn.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            bool isDemocratic = aSpy.IsDemocratic();

            this.commenceBtn.Content = aValue ? "Cancel Attack" : "Commence";

            this.commenceBtn.Visibility = isDemocratic ? Visibility.Visible : Visibility.Hidden;

        }

        /// <summary>
        /// Returns an empty list when there is no leader. Non-US leaders that are not ordered
        /// allies get only their current mission, plus ORDER for NATO while the shared mOrderedAlly
        /// flag is false. Otherwise the candidates are checked in list order, so that order fixes
        /// the result order. For example, when the target passes none of the target checks, the
        /// result is [DISTRACT, WRECK].
        /// </summary>
        public List<SpyItem.MissionType> GetValidMissionList()
        {
            List<SpyItem.MissionType> ls = new List<SpyItem.MissionType>();

            SpyItem si = this.mAttacker.GetLeader();
            if( si == null)
            {
                return ls;          // empty
            }

            // Non-US spies that are not ordered allies keep their current mission. A
            // NATO leader may also be offered the ally mission while no ally has yet been
            // ordered.
            if( si.SideValue != Utility.Side.US && !si.OrderedAlly)
            {
                ls.Add(si.MissionValue);

                // Ally
                if (si.SideValue == Utility.Side.NATO && !Utility.Work.mOrderedAlly) { ls.Add(SpyItem.MissionType.ORDER); }
                return ls;          // enemy has one mission only
            }

            List<SpyItem.MissionType> candMissions = new List<SpyItem.MissionType> { SpyItem.MissionType.DISTRACT, SpyItem.MissionType.KIDNAP, SpyItem.MissionType.WRECK, SpyItem.MissionType.SEDUCE, SpyItem.MissionType.ASSASSINATE, SpyItem.MissionType.INVESTIGATE };

            foreach (SpyItem.MissionType m in candMissions)
            {
                switch (m)
                {
                    case SpyItem.MissionType.SEDUCE:
                        if (si.TargetIsSeducableByUs(this.mAttacker.Target)) { ls.Add(m); }
                        break;
                    case SpyItem.MissionType.KIDNAP:
                        if (si.TargetIsKidnapableByUs(this.mAttacker.Target)) { ls.Add(m); }
                        break;
                    case SpyItem.MissionType.ASSASSINATE:
                        if (si.TargetIsKidnapableByUs(this.mAttacker.Target)) { ls.Add(m); }
                        break;
                    case SpyItem.MissionType.INVESTIGATE:
                        if (si.TargetIsInvestigatableByUs(this.mAttacker.Target)) { ls.Add(m); }
                        break;
                    // Distract and Wreck are always offered.
                    default:
                        ls.Add(m);
                        break;
                }


            }

            return ls;
        }

        // Find the item control that holds the button
        private MissionDisplayItemControl GetItemIndex(Button aButton, out int aIdx)
        {
            aIdx = -1;
            MissionDisplayItemControl mdic = null;

            // Only buttons valid for this method
            if (aButton == null)
            {
                return mdic;
            }
            Canvas can = aButton.Parent as Canvas;
            if( can == null)
            {
                return mdic;
            }

            mdic = can.Parent as MissionDisplayItemControl;
            if( mdic == null)
            {
                return mdic;
            }

            int idx;
            if( Int32.TryParse(mdic.Name.Substring(2), out idx) == false)
            {
                return null;
            }

            return mdic;
        }

        #endregion

        #region Properties
        
        #endregion

        #region Variables

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Display copy made by CopyGroup; null when Init was given no group.
        /// </summary>
        private BattlegroupLib.CombatGroup mAttacker;
        private ResultSide mResultSide;

        // Created in Init
        private System.Windows.Controls.ComboBox mResultLb;

        private ColdWarSpyLib.Location mLocation;

        private Action mCreateMissionWindows;
        private Action<bool, FieldTeam> mSetInitialGroups;
        /// <summary>
        /// Invoked after the city dialog closes and after a commence toggle.
        /// </summary>
        private Action mCallerClose;

        /// <summary>
        /// True once Init receives a non-null log list.
        /// </summary>
        private bool mIsResult;
        private bool mIsOverview;

        private Action<ColdWarSpyLib.Location> mLocationClick;

        #endregion
    }
}
