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
		// J2 New Game (NewGameWindow.GameSetup) -> J3 set-up reads the level back
		// (RandomGame.NewGame -> CreateVariationsByGameNumber) -> J17 game end raises the level
		// (MainWindow.EndTurnState: GameNumberValue++ then WriteGameSettings).
		[Fact]
		public void NewGameWritesLevel_AndGameEndAdvancesIt()
			{
			VariationList dialog = new VariationList();
			dialog.ReadGameSettings();
			dialog.GameNumberValue = 1;
			dialog.RuleSetValue = 1;
			Assert.True( dialog.WriteGameSettings() );

			VariationList game = VariationList.CreateVariationsByGameNumber();
			Assert.Equal( 1, game.GameNumberValue );

			game.GameNumberValue++;
			Assert.True( game.WriteGameSettings() );

			VariationList next = VariationList.CreateVariationsByGameNumber();
			Assert.Equal( 2, next.GameNumberValue );
			Assert.Equal( 1, next.RuleSetValue );
			Assert.NotNull( next.GetVType( VType.TURN15 ) );
			}

		// J3 New Game set-up (RandomGame.NewGame) for each New-Game button: turn limit from the
		// tutorial number (0 = Full Game: timeline end + 7), starting agents by rule set (rule set
		// 1: no Warsaw Pact or neutral starters, Pierra is US; 2: no Piotr), their identification
		// (VariationIdent), and a budget of 100 per own spy.
		[Theory]
		[InlineData( 1, 1, 10, "Ivan,Ursula,KGB Leader", Side.US, SpyItem.IdentificationLevel.FULLY )]
		[InlineData( 2, 2, 15, "Ivan,Ivana,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.PARTIAL )]
		[InlineData( 3, 3, 25, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		[InlineData( 4, 4, 25, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		[InlineData( 5, 1, 0, "Ivan,Ursula,KGB Leader", Side.US, SpyItem.IdentificationLevel.FULLY )]
		[InlineData( 5, 2, 0, "Ivan,Ivana,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.PARTIAL )]
		[InlineData( 5, 3, 0, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		[InlineData( 5, 4, 0, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		[InlineData( 5, 5, 0, "Ivan,Ivana,Piotr,Ursula,KGB Leader", Side.NATO, SpyItem.IdentificationLevel.UNIDENTIFIED )]
		public void NewGame_SetsUpEachButton( int aGn, int aRs, int aLastTurn, string aMoscow, Side aPierra, SpyItem.IdentificationLevel aIvan )
			{
			WorkingValues w = NewGame( aGn, aRs );

			Assert.Equal( 1, w.mTurn );
			if( aLastTurn > 0 )
				Assert.Equal( aLastTurn, w.mLastTurn );
			else
				Assert.True( w.mLastTurn > 25, "last turn " + w.mLastTurn );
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
			Assert.True( v.ReadGameSettings() );
			Assert.Equal( aGn, v.GameNumberValue );
			Assert.Equal( aRs, v.RuleSetValue );
			}

		// J2 the nine New-Game buttons -> J3 variations of the new game.
		[Theory]
		[InlineData( 1, 1, new[] { VType.NO_SPY_HIDE, VType.NO_LOCATION_OWNER, VType.TURN10 } )]
		[InlineData( 2, 2, new[] { VType.NO_SPY_UNIDENTIFIED, VType.NO_LOCATION_OWNER, VType.TURN15 } )]
		[InlineData( 3, 3, new[] { VType.NO_LOCATION_OWNER, VType.TURN25 } )]
		[InlineData( 4, 4, new[] { VType.TURN25 } )]
		[InlineData( 5, 1, new[] { VType.NO_SPY_HIDE, VType.NO_LOCATION_OWNER } )]
		[InlineData( 5, 2, new[] { VType.NO_SPY_UNIDENTIFIED, VType.NO_LOCATION_OWNER } )]
		[InlineData( 5, 3, new[] { VType.NO_LOCATION_OWNER } )]
		[InlineData( 5, 4, new VType[0] )]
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
		// FigureList.GetFileByName): every figure the code asks for has an absolute URI for each
		// side; sides without their own picture use the Other one.
		[Fact]
		public void Figures_EveryNameHasAPicturePerSide()
			{
			List<string> names = new List<string> { "genericmale", "genericfemale" };
			for( int i = 1; i <= 12; i++ )
				{
				if( i <= 9 ) names.Add( $"man{i:00}" );
				names.Add( $"woman{i:00}" );
				if( i <= 8 ) names.Add( $"objective{i:00}" );
				}
			Dictionary<Side, string> suffix = new Dictionary<Side, string> { { Side.US, "_us" }, { Side.NATO, "_nato" },
				{ Side.SOVIET, "_sov" }, { Side.WARSAWPACT, "_wp" }, { Side.OTHER, "_other" }, { Side.UNKNOWN, "_other" } };

			foreach( string name in names )
				foreach( KeyValuePair<Side, string> kv in suffix )
					{
					string uri = Utility.Figures.GetFileByName( name, kv.Key );
					// GetSpyImage does new BitmapImage(new Uri(value)): the value must be absolute.
					Assert.True( uri.StartsWith( "pack://application:,,,/" ) || uri.StartsWith( "file:///" ), name + " " + kv.Key + ": " + uri );
					Assert.EndsWith( name + kv.Value + ".png", uri );
					}
			Assert.Null( Utility.Figures.GetFileByName( "nobody", Side.US ) );
			}
		}
	}
