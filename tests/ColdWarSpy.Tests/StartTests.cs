using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColdWarSpyLib;
using Xunit;
using Side = ColdWarSpyLib.Utility.Side;
using VType = ColdWarSpyLib.VariationItem.VType;

namespace ColdWarSpy.Tests
	{
	public class StartTests : GameTest
		{
		// J3 New Game set-up (RandomGame.NewGame) for each New-Game button: turn limit from the
		// tutorial number; a Full Game ends 7 turns after its timeline, whose 12, 13 or 14 events
		// (rule set 1, 2, 3) are placed from turn 3 on, here two turns apart (every roll of 0-99
		// is 99), so it ends on 3 + 2n + 7. Starting agents by rule set (rule set 1: no Warsaw
		// Pact or neutral starters, Pierra is US; 2: no Piotr), their identification
		// (VariationIdent), and a budget of 100 per own spy.
		[Theory]
		[InlineData( 1, 1, 10, "Ivan,Ursula,KGB Leader", Side.US, SpyItem.IdentificationLevel.FULLY )]
		[InlineData( 2, 2, 15, "Ivan,Ivana,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.PARTIAL )]
		[InlineData( 3, 3, 25, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		[InlineData( 5, 1, 34, "Ivan,Ursula,KGB Leader", Side.US, SpyItem.IdentificationLevel.FULLY )]
		[InlineData( 5, 2, 36, "Ivan,Ivana,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.PARTIAL )]
		[InlineData( 5, 3, 38, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		public void NewGame_SetsUpEachButton( int aGn, int aRs, int aLastTurn, string aMoscow, Side aPierra, SpyItem.IdentificationLevel aIvan )
			{
			Utility.rnd = new HighRolls();
			WorkingValues w = NewGame( aGn, aRs );
			Utility.rnd = new System.Random();

			Assert.Equal( 1, w.mTurn );
			Assert.Equal( aLastTurn, w.mLastTurn );
			Assert.Equal( aRs, w.Variations.RuleSetValue );
			string[] fixedNames = { "Ivan", "Ivana", "Piotr", "Ursula", "KGB Leader" };
			Assert.Equal( aMoscow, string.Join( ",", w.Locations.GetByName( "Moscow" ).Spies.TheListValue.Select( x => x.NameValue ).Where( fixedNames.Contains ) ) );
			Assert.Equal( aIvan, w.Locations.GetSpyByName( "Ivan" ).IdentLevel );
			Assert.Equal( aPierra, w.Locations.GetByName( "Paris" ).GetSpyByName( "Pierra" ).SideValue );
			Assert.NotNull( w.Locations.GetByName( "Washington" ).GetSpyByName( "Chuck" ) );
			Assert.Equal( aRs == 1, w.Locations.GetAllSpies().All( x => x.SideValue != Side.WARSAWPACT && x.SideValue != Side.OTHER ) );
			Assert.Equal( "KGB Leader", Assert.Single( w.Victory.Items ).Name );
			Assert.Equal( 100 * w.Locations.GetAllSpiesOfSide( Side.US ).Count, w.Players.GetSide( Side.US ).BudgetValue );
			}

		// J3 (faults.md A8): names drawn for spies scheduled in events exclude the names already
		// drawn; no two spies of a new game may share a drawn (one-word) name. Without the mend
		// about one Full Game in five has a clash, so sixty games are made.
		[Fact]
		public void NewGame_DrawnNamesAreUnique()
			{
			for( int i = 0; i < 60; i++ )
				{
				WorkingValues w = NewGame( 5, 5 );
				List<string> names = w.Locations.GetAllSpies().Select( x => x.NameValue ).ToList();
				names.AddRange( w.Events.TheListValue.Where( x => x.ETypeValue == EventItem.EType.ADDSPY || x.ETypeValue == EventItem.EType.ADDCONDITIONAL
					|| x.ETypeValue == EventItem.EType.ADDOBJECTIVE ).Select( x => x.SpyValue.NameValue ) );
				names.RemoveAll( x => x.Contains( " " ) );
				Assert.Equal( names.Count, names.Distinct().Count() );
				}
			}

		// J3 New Game, The Cuban's event (AddCubanEvents): at rule set 1 his goal is "Kill", so he
		// must be open to assassination; from rule set 2 on he is to be kidnapped or seduced.
		[Theory]
		[InlineData( 1, SpyItem.Vulnerability.ASSASSINATION )]
		[InlineData( 2, SpyItem.Vulnerability.KIDNAPPING )]
		public void NewGame_CubanOpenToHisGoal( int aRs, SpyItem.Vulnerability aVul )
			{
			NewWork( aRs );
			Assert.Contains( aVul, RandomGame.GetStandardVulnerabilities( SpyItem.UnitType.OBJECTIVE, "The Cuban", SpyItem.Gender.MALE ) );
			}

		// J2/J3: settings.txt parser fallbacks (VariationList.ReadGameSettings). null = no file.
		[Theory]
		[InlineData( null, 1, 1 )]
		[InlineData( "# c|GN= 4 |RS=5", 4, 5 )]
		[InlineData( "GN=3", 1, 1 )]              // RS missing: both reset
		[InlineData( "GN=3=4|RS=2", 1, 1 )]       // malformed GN
		[InlineData( "GN=x|RS=2", 1, 2 )]         // non-number GN only
		[InlineData( "GN=3|RS=y", 3, 1 )]         // non-number RS only
		public void ReadGameSettings_Fallbacks( string aFile, int aGn, int aRs )
			{
			File.Delete( "settings.txt" );
			if( aFile != null )
				File.WriteAllLines( "settings.txt", aFile.Split( '|' ) );
			VariationList v = new VariationList();
			v.ReadGameSettings();
			Assert.Equal( aGn, v.GameNumberValue );
			Assert.Equal( aRs, v.RuleSetValue );
			}

		// J2 the nine New-Game buttons -> J3 variations of the new game.
		[Theory]
		[InlineData( 1, 1, new[] { VType.NO_SPY_HIDE, VType.NO_LOCATION_OWNER, VType.TURN10 } )]
		[InlineData( 2, 2, new[] { VType.NO_SPY_UNIDENTIFIED, VType.NO_LOCATION_OWNER, VType.TURN15 } )]
		[InlineData( 3, 3, new[] { VType.NO_LOCATION_OWNER, VType.TURN25 } )]
		[InlineData( 4, 4, new[] { VType.TURN25 } )]
		[InlineData( 5, 5, new VType[0] )]
		public void CreateVariationsByGameNumber_PerButton( int aGn, int aRs, VType[] aTypes )
			{
			new VariationList { GameNumberValue = aGn, RuleSetValue = aRs }.WriteGameSettings();
			VariationList v = VariationList.CreateVariationsByGameNumber();
			Assert.Equal( aGn, v.GameNumberValue );
			Assert.Equal( aRs, v.RuleSetValue );
			Assert.Equal( aTypes, v.TheListValue.Select( x => x.TypeValue ).ToArray() );
			}

		// J1 start (Utility reads FigureList.xml) -> J8/J9 spy pictures (SpyItem.GetFigure ->
		// FigureList.GetFileByName): each side picks its own file, any other side the Other one;
		// a name not in the list has none.
		[Fact]
		public void Figures_EachSidePicksItsFile()
			{
			Dictionary<Side, string> suffix = new Dictionary<Side, string> { { Side.US, "_us" }, { Side.NATO, "_nato" },
				{ Side.SOVIET, "_sov" }, { Side.WARSAWPACT, "_wp" }, { Side.OTHER, "_other" }, { Side.UNKNOWN, "_other" } };

			foreach( KeyValuePair<Side, string> kv in suffix )
				Assert.EndsWith( "/man01" + kv.Value + ".png", Utility.Figures.GetFileByName( "man01", kv.Key ) );
			Assert.Null( Utility.Figures.GetFileByName( "nobody", Side.US ) );
			}

		private class HighRolls : System.Random
			{
			public override int Next( int aMaxValue )
				{
				return aMaxValue == 100 ? 99 : base.Next( aMaxValue );
				}
			}
		}
	}
