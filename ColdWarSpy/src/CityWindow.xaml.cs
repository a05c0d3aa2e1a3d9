namespace ColdWarSpy {
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using ColdWarSpyLib;
	using WpfGameLib;
	/// <summary>
	/// Is a window that is instantiated within cards to select orders
	/// during the briefings phase.
	/// </summary>
	public partial class CityWindow : Window {
		/// <summary>
		/// Set while lists are being rebuilt in code, so the SelectionChanged handlers ignore the
		/// selection changes that Clear and SelectedIndex assignments raise, and don't read lists
		/// that are half filled.
		/// </summary>
		private bool IgnoreEvents;
		Location mLocation;
		List<SpyItem> mSpies;
		List<SpyItem.MissionType> mMissions;
		List<TargetContainer> mTargets;
		SpyItem mSpy;
		
		public CityWindow() {
		    // InitializeComponent can raise SelectionChanged before any list exists, so events
		    // stay ignored until construction ends.
		    IgnoreEvents = true;
			InitializeComponent();
			mLocation = null;
			IgnoreEvents = false;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc"></param>
		/// <param name="aSpy"></param>
		public CityWindow(Location loc, SpyItem aSpy) {
			IgnoreEvents = true;
			InitializeComponent();
			this.mLocation = loc;
			Cityname.Content = loc.Name;
			this.mSpy = aSpy;
			Point pt = BackgroundHolder.GetPosition();
			// Only spies whose ident name matches are listed, so the window normally opens with
			// the one spy it was created for.
			LoadSpyListBox(aSpy.GetIdentName());
			SpyItem si = GetCurrentSpy();
			// Missions must be loaded before targets, since the target list depends on the
			// selected mission.
			SetMissionsTarget(si);
			IgnoreEvents = false;
		}

		// Handles the resulting Cardwindow for orders selection
		// during missions phase.
		private void ordersBtn_Click(object sender, RoutedEventArgs e) {
			SpyItem si = GetCurrentSpy();
			if (si == null && !si.IsDemocratic()) {
				return;
			}
			SpyItem.MissionType mt = GetCurrentMission();
			TargetContainer tc = GetCurrentTarget();
			// Ally is ordered only once per game: the global flag removes Ally from every spy's
			// mission list, and the spy flag gives a non-democratic spy the full mission list.
			if (mt == SpyItem.MissionType.ORDER) {
				Utility.Work.mOrderedAlly = true;
				si.OrderedAlly = true;
			}
			si.MissionValue = mt;
			string target = tc != null ? tc.ToString() : null;
			// No target is stored as an empty string, matching the empty-string comparison in
			// SetOrdersVisibility.
			si.Target = target ?? "";
			// Spies above experience level 2 get readiness 20, all others 0; at level 3 it is 20,
			// at level 2 it is 0.
			si.OffReadiness = si.ExpLevel > 2 ? 20 : 0;
			// Refilling the spy list raises SpiesLb_SelectionChanged, which rebuilds missions and
			// targets from the spy's new orders.
			LoadSpyListBox(si.NameValue);
			ordersBtn.Visibility = Visibility.Hidden;
			IgnoreEvents = false;
			// After Ally the window stays open so the spy, now with the full mission list, can
			// also be given a mission.
			if (mt != SpyItem.MissionType.ORDER) {
				this.Close();
			}
		}

		// Handle spy<TAB> events. New spy chosen.
		private void SpiesLb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (IgnoreEvents) {
				return;
			}
			SpyItem si = GetCurrentSpy();
			// Rebuilding the mission and target lists would otherwise re-enter the other handlers.
			IgnoreEvents = true;
			SetMissionsTarget(si);
			SpyItem.MissionType mt = GetCurrentMission();
			TargetContainer tc = GetCurrentTarget();
			SetOrdersVisibility(si, mt, tc);
			IgnoreEvents = false;
		}
		// Handle missions<TAB> events. New mission chosen
		private void MissionsLb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (IgnoreEvents) {
				return;
			}
			SpyItem si = GetCurrentSpy();
			SpyItem.MissionType volMission = GetCurrentMission();
			// Only the target list is rebuilt; the mission selection is kept.
			IgnoreEvents = true;
			LoadTargetListBox(si, volMission);
			TargetContainer tc = GetCurrentTarget();
			IgnoreEvents = false;
			SetOrdersVisibility(si, volMission, tc);
		}

		/// <summary>
		/// Shows Orders only when a spy is selected, a target exists unless the mission is NONE
		/// or ORDER, the choice differs from the spy's current orders and the spy accepts it as
		/// valid.
		/// </summary>
		private void SetOrdersVisibility(SpyItem spy,
						 SpyItem.MissionType mt,
						 TargetContainer tc) {
			if (spy == null ||
				(tc == null && mt != SpyItem.MissionType.NONE
					&& mt != SpyItem.MissionType.ORDER)) {
				ordersBtn.Visibility = Visibility.Hidden;
				return;
			}
			// Null targets are compared as empty strings on both sides, so an unchanged no-target
			// order never shows the button.
			string ttc = (tc != null ? tc.ToString() : null) ?? "";
			string sTarget = spy.Target ?? "";
			bool visibility = ((spy.MissionValue != mt || ttc != sTarget)
				&& (spy.IsMissionValid(mt, tc, mLocation.HasMadScientist())));
			bool visIsVisible = ordersBtn.Visibility == Visibility.Visible;
			if (visibility != visIsVisible) {
				ordersBtn.Visibility = visibility ? Visibility.Visible : Visibility.Hidden;
			}
		}
		// Handle target<TAB> events. New target chosen
		private void TargetLb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (IgnoreEvents) {
				return;
			}
			SpyItem spy = GetCurrentSpy();
			SpyItem.MissionType mt = GetCurrentMission();
			TargetContainer tc = GetCurrentTarget();
			SetOrdersVisibility(spy, mt, tc);
		}

		
		//	---------------- This section is for listbox types added ----------
		
		/// <summary>
		/// Returns the spy from spy listbox if there is one, else null.
		/// </summary>
		public SpyItem GetCurrentSpy() {
			int i = SpiesLb.SelectedIndex;
			if (i < 0 || i >= mSpies.Count) {
				return null;
			}
			return mSpies[i];
		}

		/// <summary>
		/// Returns the mission type if valid, otherwise MissionType.NONE.
		/// </summary>
		public SpyItem.MissionType GetCurrentMission() {
			int i = MissionsLb.SelectedIndex;
			if (i < 0 || i >= mMissions.Count) {
				return SpyItem.MissionType.NONE;
			}
			return mMissions[i];
		}

		/// <summary>
		/// Returns the target from the target listbox if there is one.
		/// </summary>
		public TargetContainer GetCurrentTarget() {
			// Relies on TargetLb.Items and mTargets being filled in the same order, one entry
			// each.
			int i = TargetLb.SelectedIndex;
			if (i < 0 || i >= mTargets.Count) {
				return null;
			}
			return mTargets[i];
		}

		/// <summary>
		/// Initilizes the spies listbox in leftmost lw.
		/// </summary>
		private void LoadSpyListBox(string aStartingSpyName) {
			SpiesLb.Items.Clear();
			mSpies = new List<SpyItem>();
			foreach (SpyItem si in mLocation.Spies) {
				if (si.GetIdentName() != aStartingSpyName) {
					continue;
				}
				mSpies.Add(si);
				ListBoxItem lbi = CreateSpyLbi(si);
				SpiesLb.Items.Add(lbi);
				// With several matches, the last one added stays selected.
				SpiesLb.SelectedIndex = SpiesLb.Items.Count - 1;
			}
			if (SpiesLb.SelectedIndex < 0 && SpiesLb.Items.Count > 0) {
				SpiesLb.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Creates and returns a listboxitem for spy listbox. Uses SpyItem as tag.
		/// </summary>
		private ListBoxItem CreateSpyLbi(SpyItem si) {
			Brush back = Utility.GetSideBrush(si.SideValue);
			return new ListBoxItem() {
				Content = new CardControl(si),
				VerticalContentAlignment = VerticalAlignment.Stretch,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Tag = si
			};
		}

		/// <summary>
		/// Initializes mission listbox with missions in
		/// order of enum value starting from 1. Sets mission to
		/// SpyItem.mission value if there is a spy at this location.
		/// </summary>
		private void LoadMissionListBox(SpyItem aSpy){
			MissionsLb.Items.Clear();
			mMissions = new List<SpyItem.MissionType>();
			
			if (aSpy == null) {
				return;
			}
			// Objectives can only carry the NONE mission.
			if (aSpy.IsObjective()) {
				MissionsLb.Items.Add(SpyItem.MissionType.NONE.ToString());
				mMissions.Add(SpyItem.MissionType.NONE);
				MissionsLb.SelectedIndex = 0;
				return;
			}

			// Non-US spies keep their current mission; a NATO spy may also be offered ORDER
			// while no Ally has been ordered this game.
			if (aSpy.SideValue != Utility.Side.US && !aSpy.OrderedAlly) {
				MissionsLb.Items.Add(aSpy.MissionValue.ToString());
				mMissions.Add(aSpy.MissionValue);
				if (aSpy.SideValue == Utility.Side.NATO && !Utility.Work.mOrderedAlly) {
					MissionsLb.Items.Add(SpyItem.MissionType.ORDER.ToString());
					mMissions.Add(SpyItem.MissionType.ORDER);
				}
				MissionsLb.SelectedIndex = 0;
				return;
			}

			// US spies choose from all mission types, less those barred by game number or
			// rule set; DEFEND is never offered here.
			List<SpyItem.MissionType> allMissions = Utility.GetValues<SpyItem.MissionType>().ToList();
			int gameNumber = Utility.Work.Variations.GameNumberValue;
			int ruleSet = Utility.Work.Variations.RuleSetValue;
			for (int i = 0; i < allMissions.Count; i++) {
				SpyItem.MissionType mt = allMissions[i];
				if (gameNumber == 2 && mt == SpyItem.MissionType.INVESTIGATE) {
					continue;
				}
				if (ruleSet == 1 && (mt == SpyItem.MissionType.KIDNAP ||
					mt == SpyItem.MissionType.DISTRACT || mt == SpyItem.MissionType.INVESTIGATE ||
					mt == SpyItem.MissionType.WRECK)) {
					continue;
				} else if (ruleSet == 2 && mt == SpyItem.MissionType.WRECK) {
					continue;
				}
				if (ruleSet == 3 && mt == SpyItem.MissionType.WRECK) {
					continue;
				}
				if (mt == SpyItem.MissionType.DEFEND) {
					continue;
				}
				if (mt == SpyItem.MissionType.ORDER && Utility.Work.mOrderedAlly) {
					continue;
				}
				if (mt == SpyItem.MissionType.ORDER && aSpy.SideValue != Utility.Side.NATO) {
					continue;
				}
				MissionsLb.Items.Add(mt.ToString());
				mMissions.Add(mt);
				// Preselects the spy's current mission so an unchanged list keeps the Orders
				// button hidden.
				if (aSpy.MissionValue == mt) {
					MissionsLb.SelectedIndex = mMissions.Count - 1;
				}
			}
			if (MissionsLb.SelectedIndex < 0 && MissionsLb.Items.Count > 0) {
				MissionsLb.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Initializes the targets listbox with other spies at this location
		/// or cities, or nothing if mission has no target. If it contains
		/// a spy with the same name, chooses that one. If not spy defaults
		/// to first one in targets listbox. Populates mTargets.
		/// </summary>
		/// <param name="aSpy">
		/// Spy item whose mission is being changed.
		/// </param>
		/// <param name="aMType">
		/// New mission being set, for which target is being chosen.
		/// </param>
		private void LoadTargetListBox(SpyItem aSpy, SpyItem.MissionType aMType) {
			TargetLb.Items.Clear();
			mTargets = new List<TargetContainer>();
			// ORDER takes no target and TRAVEL targets cities instead of spies.
			if (aSpy == null || aMType == SpyItem.MissionType.ORDER) {
				return;
			}
			if (aMType == SpyItem.MissionType.TRAVEL) {
				LoadTravelChoices(aSpy);
				return;
			}

			List<SpyItem> otherSpies = mLocation.Spies.TheListValue;
			foreach (SpyItem spy in otherSpies) {
				LoadTargetChoice(aSpy, aMType, spy);
			}

			if (TargetLb.SelectedIndex < 0 && TargetLb.Items.Count > 0) {
				TargetLb.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Loads one target choice, by checking whether the target is valid and putting
		/// it in the target list box.
		/// </summary>
		/// <param name="aSpy">Spy doing the targeting.</param>
		/// <param name="aMType">Mission being done.</param>
		/// <param name="spy">The target, or potential target.</param>
		private void LoadTargetChoice(SpyItem aSpy, SpyItem.MissionType aMType, SpyItem spy) {
			string spyIdName = spy.GetIdentName();
			// A spy may target itself only for DEFEND or NONE.
			if (spy.NameValue == aSpy.NameValue
				&& aMType != SpyItem.MissionType.DEFEND
				&& aMType != SpyItem.MissionType.NONE) { // Spy can't target self
				return;
			}
			// Non-democratic spies are offered only their current target.
			if (!aSpy.IsDemocratic() && spy.NameValue != aSpy.Target) {
				// Only democratic spies can handle multiple targets.
				return;
			}
			bool hasMadScientist = mLocation.HasMadScientist();
			TargetContainer tc = new TargetContainer(spy);
			if (!aSpy.IsMissionValid(aMType, tc, hasMadScientist)) {
				return;
			}
			// SUPPORT lists the target's current mission so the player sees what is being
			// changed.
			if (aMType == SpyItem.MissionType.SUPPORT) {
				TargetLb.Items.Add(spy.NameValue + "  ---  Mission " + spy.GetMissionString());
			} else {
				TargetLb.Items.Add(spyIdName);
			}
			// Added together with the listbox item to keep both lists index-aligned.
			mTargets.Add(new TargetContainer(spy));
			// Preselects the stored target so unchanged orders show no button.
			if (aSpy.Target == spy.NameValue) {
				TargetLb.SelectedIndex = TargetLb.Items.Count - 1;
			}
		}
		/// <summary>
		/// Travel missions put city targets into listbox. Adds all other
		/// cities into the target listbox.
		/// </summary>
		/// <param name="aSpy">Spy item doing the targeting.</param>
		private void LoadTravelChoices(SpyItem aSpy) {
			List<Location> locs = new List<Location>();
			foreach (Location loc in Utility.Work.Locations.Items) {
				locs.Add(loc);
			}
			// Sorted by name; the current city is skipped below.
			locs.Sort(CompareAlphaName);	// to get into alphabetical order
			foreach(Location loc in locs) {
				if (loc.Name == mLocation.Name) {
					continue;
				}
				if (!aSpy.IsDemocratic() && loc.Name != aSpy.Target) {
					// Only democratic spies can handle multiple targets
					continue;
				}
				TargetLb.Items.Add(loc.Name);
				mTargets.Add(new TargetContainer(loc));
				if (aSpy.Target == loc.Name) {
					TargetLb.SelectedIndex = TargetLb.Items.Count - 1;
				}
			}
			if (TargetLb.SelectedIndex < 0 && TargetLb.Items.Count > 0) {
				TargetLb.SelectedIndex = 0;
			}
		}

		private int CompareAlphaName(Location x, Location y) {
			// String.CompareTo compares culture-sensitively, so the order follows the current
			// culture.
			return x.Name.CompareTo(y.Name);
		}
		
		private void SetMissionsTarget(SpyItem aSpy) {
			// Hidden first; only a later selection change can show it again.
			ordersBtn.Visibility = Visibility.Hidden;
			LoadMissionListBox(aSpy);
			SpyItem.MissionType mt = GetCurrentMission();
			LoadTargetListBox(aSpy, mt);
		}
	}
}
