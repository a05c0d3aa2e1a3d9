/*
 * Shows up to six battle groups at a time in fixed panels, as a setup view, an overview across
 * locations, or a results view. The constructor stores the location and groups, then builds the
 * panels, sets the scroll arrows and sets the title. Each panel gets copies of the attacker and
 * defender spies drawn on its own canvas, plus callbacks into this window to rebuild, regroup,
 * pick a location or close. The up and down buttons move the first shown group by two and rebuild.
 * In results mode, one sound per matching group plays once the window has rendered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ColdWarSpyLib;
using static ColdWarSpyLib.Utility;
using BattlegroupLib;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for MissionSetupWindow.xaml
    /// </summary>
    public partial class MissionSetupWindow : Window
    {
        /// <summary>
        /// Public, so the location chosen through LocationClick can still be read after the window
        /// closes.
        /// </summary>
        public Location mLocation;
        List<BattleGroup> mInitialGroups = null;
        /// <summary>
        /// Display copies made from mInitialGroups; rebuilt from scratch on every
        /// CreateMissionWindows call.
        /// </summary>
        private List<BattleGroup> mGroups = null;
        private int vWidth, vHeight;
        bool mIsResult;
        private bool mIsOverview;
        /// <summary>
        /// Index in mInitialGroups of the group shown in the first panel; moved in steps of two.
        /// </summary>
        int mCurIndex;

        public MissionSetupWindow( Location aLoc, List<BattleGroup> bgrps, bool aIsResult, bool aIsOverview )
        {
            InitializeComponent();
            mLocation = aLoc;
            mInitialGroups = bgrps;
            mIsResult = aIsResult;
            mCurIndex = 0;
            mIsOverview = aIsOverview;
            // CreateMissionWindows reads mIsResult, mIsOverview and mCurIndex, so they are
            // assigned before it runs.
            CreateMissionWindows();
            SetArrowVisibility();
            SetCommenceLbl();
        }

        /// <summary>
        /// Plays sounds in group order and blocks the calling thread for 500 ms after each one;
        /// groups whose first message matches nothing are skipped, so three groups with two matches
        /// block for about one second.
        /// </summary>
        public static void PlayBattleGroupResults( List<BattleGroup> aGrps )
        {
            foreach ( string s in BuildSoundsFromResults( aGrps ) )
            {
                SoundManager.StartSound( s );
                System.Threading.Thread.Sleep( 500 );
            }
        }

        public static void PlayBattleGroupResult( BattleGroup aGrp )
        {
            string sound = BuildSoundFromResult( aGrp );
            if ( sound != null )
            {
                SoundManager.StartSound( sound );
                System.Threading.Thread.Sleep( 500 );
            }
        }

        /// <summary>
        /// Keeps input order and drops groups with no matching sound.
        /// </summary>
        private static List<string> BuildSoundsFromResults( List<BattleGroup> aGrps )
        {
            List<string> sounds = new List<string>();

            foreach ( BattleGroup bg in aGrps )
            {
                string sound = BuildSoundFromResult( bg );
                if ( sound != null )
                    sounds.Add( sound );
            }

            return sounds;

        }

        /// <summary>
        /// Matching ignores case, and checks run in order, so a message containing both "killed"
        /// and "seduced" plays "shot". Single and batch playback both use it.
        /// </summary>
        private static string BuildSoundFromResult( BattleGroup bg )
        {
            // Only the first message is checked; a group with no messages plays nothing.
            if ( bg.Messages.Count < 1 )
                return null;
            string m0 = bg.Messages[ 0 ];

            if ( m0.ToLower().Contains( "killed" ) )
                return "shot";
            if ( m0.ToLower().Contains( "seduced" ) || m0.ToLower().Contains( "converted to" ) )
                return "kiss";
            if ( m0.ToLower().Contains( "abducted" ) )
                return "eek";
            if ( m0.ToLower().Contains( "investigated" ) )
                return "yeah";

            return null;
        }

        /// <summary>
        /// With 5 groups, down shows at index 0 (0 &lt; 3) and at 2, but hides at 4 (4 &gt;= 3); up
        /// hides only at index 0.
        /// </summary>
        private void SetArrowVisibility()
        {
            if ( mCurIndex < 1 )
                upBtn.Visibility = Visibility.Hidden;
            else
                upBtn.Visibility = Visibility.Visible;

            if ( mInitialGroups == null || mCurIndex >= ( mInitialGroups.Count - 2 ) )
            {
                downBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                downBtn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Passed to each panel as a callback. Outside results mode it rebuilds the groups from
        /// mLocation, then narrows them to the given team; it does not redraw the panels itself.
        /// </summary>
        public void SetInitialGroups( bool aIsResult, FieldTeam aFt )
        {
            if ( !aIsResult ) // its already done if aResult
            {
                mInitialGroups = BattleGroup.SetupBattleGroups( mLocation, mIsResult, false );
            }
            BoardUc.ReduceBgToThisTeam( mInitialGroups, aFt );
        }

        /// <summary>
        /// Gathers groups from every location in Work.Locations into one list.
        /// </summary>
        public static List<BattleGroup> GetAllLocationInitialGroups()
        {
            List<BattleGroup> retval = new List<BattleGroup>();

            foreach ( Location locX in Work.Locations.Items )
            {
                List<BattleGroup> bg = BattleGroup.SetupBattleGroups( locX, false, true );
                retval.AddRange( bg );
            }
            return retval;
        }

        /// <summary>
        /// Hides all six panels, then fills them in order from mCurIndex. With mCurIndex 2 and 5
        /// groups, groups 2, 3 and 4 go to panels 0 to 2, and panels 3 to 5 stay hidden.
        /// </summary>
        private void CreateMissionWindows()
        {
            int updx = 0;
            mGroups = new List<BattleGroup>();

            // reset
            for ( int i = 0; i < 6; i++ )
            {
                var mdic = SelectMdicOnScreen( i );
                mdic.Visibility = Visibility.Hidden;
            }


            for ( int idx = mCurIndex; idx < ( mCurIndex + 6 ) && idx < mInitialGroups.Count; idx++ )
            {
                BattleGroup bgx = mInitialGroups[ idx ];
                var mdic = SelectMdicOnScreen( updx );
                if ( mdic == null )
                    break;

                // Without a window location, as in the overview, each group uses its attacker's
                // location.
                Location lc = mLocation ?? bgx.Attacker.Loc;

                CombatGroup attackerCopy = CopyGroup( bgx.Attacker, mdic.gc, lc );
                CombatGroup defenderCopy = CopyGroup( bgx.Defender, mdic.gc, lc );
                BattleGroup bg2 = new BattleGroup( BattleGroup.MarkType.UNKNOWN, attackerCopy, defenderCopy, bgx.Messages );
                mGroups.Add( bg2 );
                mdic.Visibility = Visibility.Visible;
                // The panel gets the original attacker rather than the copy, and receives messages
                // only in results mode.
                mdic.Init( updx, bgx.Attacker, lc,
                mIsResult ? bgx.Messages : null,
                new Action( CreateMissionWindows ), new Action<bool, FieldTeam>( SetInitialGroups ), new Action<Location>( LocationClick ),
                new Action( CallerClose ), mIsOverview );
                updx += 1;
            }


        }

        private void CallerClose()
        {
            Close();
        }

        /// <summary>
        /// Stores the clicked location before closing so it stays in the public field.
        /// </summary>
        private void LocationClick( Location aLoc )
        {
            mLocation = aLoc;
            Close();
        }


        /// <summary>
        /// Maps slots 0 to 5 to the named panel controls; any other index gives null, which ends
        /// the fill loop.
        /// </summary>
        private MissionDisplayItemControl SelectMdicOnScreen( int idx )
        {
            switch ( idx )
            {
                case 0: return mdicUc0;
                case 1: return mdicUc1;
                case 2: return mdicUc2;
                case 3: return mdicUc3;
                case 4: return mdicUc4;
                case 5: return mdicUc5;
            }
            return null;
        }

        /// <summary>
        /// Copies each member onto the given canvas at the off-screen point (-500, -500). A member
        /// is flagged when the location's spies mark it as an enemy target; the target copy is
        /// never flagged. A null group gives null.
        /// </summary>
        private CombatGroup CopyGroup( CombatGroup aGroup, WpfGameLib.RectCanvas gc, Location aLoc )
        {
            if ( aGroup != null )
            {
                SpyList spyX = new SpyList();

                foreach ( SpyItem mc in aGroup.Members )
                {
                    bool isTarget = aLoc.Spies.IsTargetByEnemy( mc );
                    SpyItem spyCopy = new SpyItem( gc, mc, new Point( -500, -500 ), isTarget );
                    spyX.TheListValue.Add( spyCopy );
                }
                return new CombatGroup( aGroup.Target != null ? new SpyItem( gc, aGroup.Target, new Point( -500, -500 ), false ) : null, aGroup.Mission, spyX.TheListValue, aLoc );
            }
            else
                return null;
        }

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            GetViewScreen();
        }

        /// <summary>
        /// Runs after the first render so the window is on screen before playback blocks this
        /// thread.
        /// </summary>
        private void Window_ContentRendered( object sender, EventArgs e )
        {
            if ( mIsResult )
                PlayBattleGroupResults( mInitialGroups );
        }

        private void Window_SizeChanged( object sender, SizeChangedEventArgs e )
        {
            GetViewScreen();
        }

        /// <summary>
        /// Stops unless at least one group exists beyond mCurIndex + 2. With 5 groups, index 2
        /// moves to 4, and index 4 stays.
        /// </summary>
        private void downBtn_Click( object sender, RoutedEventArgs e )
        {
            if ( mInitialGroups == null || ( mCurIndex + 2 ) >= mInitialGroups.Count )
                return;
            mCurIndex += 2;
            CreateMissionWindows();
            SetArrowVisibility();
        }

        private void upBtn_Click( object sender, RoutedEventArgs e )
        {
            if ( mInitialGroups == null || mCurIndex < 1 )
                return;

            // Clamps so a step back from index 1 lands on 0.
            mCurIndex -= 2;
            if ( mCurIndex < 0 )
                mCurIndex = 0;
            CreateMissionWindows();
            SetArrowVisibility();
        }

        /// <summary>
        /// Reads grid column 1 and row 2; ActualWidth and ActualHeight are zero before layout, so
        /// this runs on Loaded and again on every resize.
        /// </summary>
        private void GetViewScreen()
        {
            vWidth = (int)MainGrid.ColumnDefinitions[ 1 ].ActualWidth;
            vHeight = (int)MainGrid.RowDefinitions[ 2 ].ActualHeight;
        }

        private void SetCommenceLbl()
        {
            commenceLbl.FontWeight = FontWeights.DemiBold;
            // Without a location the title is generic: "Mission Results" or "Mission Overview".
            if ( mLocation == null )
            {
                if ( mIsResult )
                    commenceLbl.Content = "Mission Results";
                else
                    commenceLbl.Content = "Mission Overview";
                return;
            }

            if ( mIsResult )
                commenceLbl.Content = "Mission Results in " + mLocation.Name;
            else
                commenceLbl.Content = "Mission Setup in " + mLocation.Name;

            // The owner suffix is added only when the NO_LOCATION_OWNER variation is absent.
            if ( Work.GetVType( VariationItem.VType.NO_LOCATION_OWNER ) == null )
                commenceLbl.Content += " (Owned by " + mLocation.Owner + ")";

        }

        /// <summary>
        /// A null group yields an item with null content; Tag holds the group for later lookup.
        /// </summary>
        private ListBoxItem CreateSpyLbi( CombatGroup aCg )
        {
            ListBoxItem lbi1 = new ListBoxItem();
            lbi1.Content = aCg?.ToItemString();
            lbi1.Tag = aCg;
            return lbi1;
        }

        /// <summary>
        /// Message items carry no group in Tag and always end in " Aborted".
        /// </summary>
        private ListBoxItem CreateSpyLbi( string aMessage )
        {
            ListBoxItem lbi1 = new ListBoxItem();
            lbi1.Content = aMessage + " Aborted";
            lbi1.Tag = null;
            return lbi1;
        }
    }
}
