using System;
using System.Linq;
using ColdWarSpyLib;
using Xunit;
using M = ColdWarSpyLib.SpyItem.MissionType;
using Side = ColdWarSpyLib.Utility.Side;
using V = ColdWarSpyLib.SpyItem.Vulnerability;

namespace ColdWarSpy.Tests
	{
	/// <summary>
	/// What the map shows and offers for a pointed-at or clicked sprite (BoardUc), through the
	/// model calls it makes.
	/// </summary>
	public class MapTests : GameTest
		{
		// J6 hover help bar over a city (BoardUc.GetHelpMessageForSprite -> Location.GetSummary):
		// its owner, left out under NO_LOCATION_OWNER (rule sets 1-3), and its spies by side.
		[Fact]
		public void HoverHelp_CityShowsOwnerAndSpies()
			{
			WorkingValues w = NewWork( 4 );
			Location paris = City( "Paris", Side.NATO, Spy( "Chuck", Side.US ), Spy( "Ivan", Side.SOVIET ), Spy( "Boris", Side.SOVIET ), Spy( "Jan", Side.OTHER ) );
			Assert.Equal( "Paris (owned by NATO)   Spy Summary:   U.S.: 1, Other: 1, Soviet: 2", paris.GetSummary( true ) );

			w.Variations.AddItem( new VariationItem( VariationItem.VType.NO_LOCATION_OWNER ) );
			Assert.Equal( "Paris   Spy Summary:   U.S.: 1, Other: 1, Soviet: 2", paris.GetSummary( true ) );
			}

		// J6 hover help bar over a spy (SpyItem.GetSummary): an own spy shows its mission, with the
		// readiness of an attack; any other spy shows no mission but whether it arrived in the last
		// two turns; until identified, its public name (in a mission too) and no health. Turn 3.
		[Fact]
		public void HoverHelp_SpyShowsOwnMissionOrOthersArrival()
			{
			NewWork( 4 );
			SpyItem chuck = Spy( "Chuck", Side.US, M.ASSASSINATE, "Ivan", 40 );
			SpyItem ivan = Spy( "Ivan", Side.SOVIET, M.ASSASSINATE, "Chuck", 30 );
			ivan.History.AddItem( new SpyHistoryItem( SpyHistoryItem.ActionType.MOVE, 0, "Travelled to Paris" ) );
			City( "Paris", Side.NATO, chuck, ivan );
			Assert.EndsWith( ", Spec: NONE) - Healthy (HP 60/60) - Mission: ASSASSINATE Ivan (40% ready)", chuck.GetSummary() );
			Assert.EndsWith( " - Healthy (HP 60/60)", ivan.GetSummary() );

			ivan.History.AddItem( new SpyHistoryItem( SpyHistoryItem.ActionType.MOVE, 1, "Travelled to Paris" ) );
			ivan.IdentLevel = SpyItem.IdentificationLevel.UNIDENTIFIED;
			ivan.PublicNameValue = "Tourist";
			Assert.StartsWith( "Unknown Side spy 'Tourist'", ivan.GetSummary() );
			Assert.EndsWith( " - UNKNOWN - RECENTLY ARRIVED", ivan.GetSummary() );
			Assert.EndsWith( " - Mission: ASSASSINATE Tourist (40% ready)", chuck.GetSummary() );
			}

		// J8 orders to an own spy (CityWindow lists as targets the spies of the city that
		// SpyItem.IsMissionValid accepts): an attack needs a neutral or enemy target with the
		// matching vulnerability, never a "Captured" one nor, where the Mad Scientist is, a
		// Communist; support goes to a friendly attack. Only one ally order at a time.
		[Fact]
		public void Orders_ValidTargetsOfOwnSpy()
			{
			NewWork( 4 );
			SpyItem chuck = Spy( "Chuck", Side.US );
			SpyItem pierra = Spy( "Pierra", Side.NATO, M.ASSASSINATE, "Ivan", aVulnerables: V.ASSASSINATION );
			SpyItem klaus = Spy( "Klaus", Side.NATO );
			Location paris = City( "Paris", Side.OTHER, chuck, pierra, klaus, Spy( "Ivan", Side.SOVIET, aVulnerables: new[] { V.ASSASSINATION, V.KIDNAPPING } ),
				Spy( "Jan", Side.OTHER, aVulnerables: new[] { V.ASSASSINATION, V.KIDNAPPING } ), Spy( "Captured Olga", Side.OTHER, aVulnerables: V.ASSASSINATION ),
				Spy( "Hans", Side.OTHER, aVulnerables: V.KIDNAPPING ) );
			Func<M, bool, string> targets = ( aMission, aMadScientist ) => string.Join( ",", paris.Spies.TheListValue
				.Where( x => chuck.IsMissionValid( aMission, new TargetContainer( x ), aMadScientist ) ).Select( x => x.NameValue ) );

			Assert.Equal( "Ivan,Jan", targets( M.ASSASSINATE, false ) );
			Assert.Equal( "Jan", targets( M.ASSASSINATE, true ) );
			Assert.Equal( "Ivan,Jan,Hans", targets( M.KIDNAP, false ) );
			Assert.Equal( "Pierra", targets( M.SUPPORT, false ) );

			Assert.True( pierra.IsMissionValid( M.ORDER, null, false ) );
			Utility.Work.mOrderedAlly = true;
			pierra.OrderedAlly = true;
			Assert.False( klaus.IsMissionValid( M.ORDER, null, false ) );
			Assert.True( pierra.IsOrderableAlly() );
			Assert.False( klaus.IsOrderableAlly() );
			}
		}
	}
