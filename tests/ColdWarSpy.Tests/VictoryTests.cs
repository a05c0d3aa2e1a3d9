using System.Collections.Generic;
using System.IO;
using CommonLib;
using ColdWarSpyLib;
using Xunit;
using Side = ColdWarSpyLib.Utility.Side;
using TriState = ColdWarSpyLib.Utility.TriState;

namespace ColdWarSpy.Tests
	{
	public class VictoryTests : GameTest
		{
		// J17 Last turn (Victory.TimeOutAll) -> J22 Victory window total (GetObjectiveScore):
		// open US/NATO goals +10, WP/Soviet goals and the Mad Scientist -10, others 0; a goal
		// already decided keeps its score.
		[Fact]
		public void TimeOut_ClosesOpenGoals_AndTotals()
			{
			VictoryCondition v = new VictoryCondition();
			v.Items.Add( new VictoryConditionItem( "Diplomat", TriState.UNDECIDED, false, "", Side.US, 0, "" ) );
			v.Items.Add( new VictoryConditionItem( "KGB Leader", TriState.UNDECIDED, false, "", Side.SOVIET, 0, "" ) );
			v.Items.Add( new VictoryConditionItem( VictoryConditionItem.TARGETMAD, TriState.UNDECIDED, false, "", Side.OTHER, 0, "" ) );
			v.Items.Add( new VictoryConditionItem( "The Pope", TriState.UNDECIDED, false, "", Side.OTHER, 0, "" ) );
			v.Items.Add( new VictoryConditionItem( "Commissar", TriState.FAIL, true, "", Side.NATO, -12, "" ) );

			v.TimeOutAll();

			Assert.Equal( new[] { 10, -10, -10, 0, -12 }, v.Items.ConvertAll( x => x.Score ) );
			Assert.Equal( new List<TriState> { TriState.SUCCESS, TriState.FAIL, TriState.FAIL, TriState.UNDECIDED, TriState.FAIL },
				v.Items.ConvertAll( x => x.IsSuccess ) );
			Assert.True( v.Items.TrueForAll( x => x.IsCompleted ) );
			Assert.Equal( -22, v.GetObjectiveScore() );
			}

		// VictoryCondition.ReadFile on an empty file fails and keeps the goals it had.
		[Fact]
		public void ReadFile_EmptyFileKeepsGoals()
			{
			VictoryCondition v = new VictoryCondition();
			v.Items.Add( new VictoryConditionItem( "Diplomat", TriState.UNDECIDED, false, "", Side.US, 0, "" ) );
			File.WriteAllText( "emptyVictory.xml", "" );

			Assert.False( v.ReadFile( "emptyVictory.xml" ) );
			Assert.Equal( "Diplomat", Assert.Single( v.Items ).Name );
			}

		// J16 battle outcome -> J22 score (VictoryCondition.VictoryUpdate): agents score 1 for the
		// democratic side (-1 otherwise, named agents more); objectives are scored only when
		// registered, +2 seduced / +1 kidnapped / +1 wrecked, per their own faction rule.
		[Theory]
		[InlineData( "Ivan", false, Side.US, false, false, false, 1 )]
		[InlineData( "Ivan", false, Side.SOVIET, false, false, false, -1 )]
		[InlineData( "Defector Chapman", false, Side.NATO, false, true, false, 11 )]
		[InlineData( "Commissar", true, Side.US, true, false, false, 12 )]
		[InlineData( "The Pope", true, Side.US, false, true, false, 9 )]
		[InlineData( "KGB Leader", true, Side.WARSAWPACT, false, false, true, -21 )]
		[InlineData( "Mad Scientist", true, Side.US, false, false, false, -10 )]
		[InlineData( "Soviet Armor", true, Side.US, true, false, false, 10 )]
		public void VictoryUpdate_ScoresOutcome( string aName, bool aObjective, Side aLeader, bool aSeduced, bool aKidnapped, bool aWrecked, int aScore )
			{
			NewWork( 1 );
			VictoryCondition v = new VictoryCondition();
			SpyItem target = Spy( aName, Side.SOVIET );
			if( aObjective )
				{
				target.UnType = SpyItem.UnitType.OBJECTIVE;
				v.Items.Add( new VictoryConditionItem( aName, TriState.UNDECIDED, false, "", Side.SOVIET, 0, "" ) );
				}

			v.VictoryUpdate( aLeader, target, !aSeduced && !aKidnapped && !aWrecked, aSeduced, aKidnapped, false, aWrecked, new List<ResultLine>() );

			VictoryConditionItem vci = Assert.Single( v.Items );
			Assert.Equal( aScore, vci.Score );
			Assert.True( vci.IsCompleted );
			Assert.Equal( aScore > 0 ? TriState.SUCCESS : TriState.FAIL, vci.IsSuccess );
			}
		}
	}
