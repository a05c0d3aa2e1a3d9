using System.Collections.Generic;
using System.Linq;
using BattlegroupLib;
using ColdWarSpyLib;
using Xunit;
using M = ColdWarSpyLib.SpyItem.MissionType;
using Side = ColdWarSpyLib.Utility.Side;
using V = ColdWarSpyLib.SpyItem.Vulnerability;

namespace ColdWarSpy.Tests
	{
	/// <summary>
	/// CombatGroup.DoBattles can't run under Mono: BattleGroup.DoBattle calls SpyItem.ExposeSpy
	/// (BitmapImage) and new SpyItem(SpyItem), whose look-up from another assembly reads the WPF
	/// constructor signatures. End Turn battles are run here through the parts DoBattle calls.
	/// </summary>
	public class BattleTests : GameTest
		{
		// J10 Mission Setup (BattleGroup.SetupBattleGroups) -> J11 Commence: the panel works on
		// clones of the spies (same names); SetOriginalDoAttack must mark the real ones in the city.
		[Fact]
		public void MissionSetup_CommenceMarksRealTeam()
			{
			NewWork( 1 );
			SpyItem chuck = Spy( "Chuck", Side.US, M.ASSASSINATE, "Ivan", 90 );
			SpyItem pierra = Spy( "Pierra", Side.NATO, M.SUPPORT, "Chuck", 50 );
			Location paris = City( "Paris", Side.OTHER, chuck, pierra, Spy( "Ivan", Side.SOVIET, aVulnerables: V.ASSASSINATION ) );

			BattleGroup bg = BattleGroup.SetupBattleGroups( paris, false, false ).Single( x => x.Attacker.IsAttackMission() );
			Assert.Equal( new[] { "Chuck", "Pierra" }, bg.Attacker.Members.Select( x => x.NameValue ) );

			CombatGroup panel = new CombatGroup( bg.Attacker.Target, bg.Attacker.Mission,
				bg.Attacker.Members.Select( x => Spy( x.NameValue, x.SideValue ) ).ToList(), paris );
			panel.SetOriginalDoAttack( true );
			Assert.True( chuck.DoAttack && pierra.DoAttack );
			}

		// faults.md A1: a spy with mission NONE that still names a target (kept by
		// ClearMissionsWithThisTarget) forms a non-attack group; it must be in the Attacker slot.
		[Fact]
		public void SetupBattleGroups_EveryGroupInAttackerSlot()
			{
			NewWork( 1 );
			SpyItem ivan = Spy( "Ivan", Side.SOVIET );
			Location paris = City( "Paris", Side.OTHER, Spy( "Chuck", Side.US, M.ASSASSINATE, "Ivan", 90 ), ivan );
			paris.Spies.ClearMissionsWithThisTarget( ivan );

			List<BattleGroup> bgs = BattleGroup.SetupBattleGroups( paris, false, false );
			Assert.Contains( bgs, x => x.Attacker?.Mission == M.NONE && x.Attacker.Target == ivan );
			Assert.All( bgs, x => Assert.NotNull( x.Attacker ) );
			}

		// J16 End Turn, assassination (faults.md A2: an ASSASSINATE leader gets a combat group).
		// Readiness 200 makes every shot hit: 30 HP each, so two shooters kill a 60 HP target.
		[Fact]
		public void Assassination_TeamFormsGroup_AndKillsTarget()
			{
			NewWork( 1 );
			SpyItem ivan = Spy( "Ivan", Side.SOVIET, aVulnerables: V.ASSASSINATION );
			Location paris = City( "Paris", Side.OTHER, Spy( "Chuck", Side.US, M.ASSASSINATE, "Ivan", 200 ),
				Spy( "Pierra", Side.NATO, M.SUPPORT, "Chuck", 200 ), ivan );

			CombatGroup cg = Assert.Single( CombatGroup.BuildCombatGroups( paris, false ) );
			Assert.Equal( M.ASSASSINATE, cg.Mission );
			Assert.Same( ivan, cg.Target );
			Assert.Equal( 2, cg.Members.Count );

			int wound = 0;
			cg.Shoot( new CombatGroup( ivan, ivan.MissionValue, new List<SpyItem> { ivan }, paris ), true, new List<string>(), ref wound, 0 );
			Assert.True( ivan.HitPoints < 1 );
			Assert.Equal( 2, wound );
			}

		// J16 End Turn, seduction (faults.md A6): the leader is the attacker with the best readiness
		// plus seduction bonus. A 140/+0, B 138/+4 (level 2, seduce specialty), C 139/+2 (level 2)
		// -> B. The attack is far above 160, so the roll cannot change the band.
		[Fact]
		public void Seduction_LeaderByReadinessPlusBonus()
			{
			NewWork( 1 );
			SpyItem a = Spy( "A", Side.US, M.SEDUCE, "Olga", 140 );
			SpyItem b = Spy( "B", Side.US, M.SEDUCE, "Olga", 138 );
			b.ExpLevel = 2;
			b.Specialty = M.SEDUCE;
			SpyItem c = Spy( "C", Side.US, M.SEDUCE, "Olga", 139 );
			c.ExpLevel = 2;
			SpyItem olga = Spy( "Olga", Side.SOVIET, aVulnerables: V.SEDUCTION_BY_BOTH );
			Location paris = City( "Paris", Side.OTHER, a, b, c, olga );

			CombatGroup att = new CombatGroup( olga, M.SEDUCE, new List<SpyItem> { a, b, c }, paris );
			CombatGroup def = new CombatGroup( olga, M.NONE, new List<SpyItem> { olga }, paris );
			SpyItem leader;
			SpyItem.SeductionResults rslt = new BattleGroup( BattleGroup.MarkType.UNKNOWN, att, def, new List<string>() )
				.DoSeductionAttack( att, def, new List<string>(), out leader );
			Assert.Same( b, leader );
			Assert.Same( b, att.Members[0] );
			Assert.Equal( SpyItem.SeductionResults.CONVERT_TEMP, rslt );
			}

		// J16 End Turn, kidnap: the leader is the readiest attacker who can kidnap the target (not
		// a fellow Soviet), and the result is left on the victim for KidnapChanges.
		[Fact]
		public void Kidnap_SuccessIsMarkedOnVictim()
			{
			NewWork( 1 );
			SpyItem chuck = Spy( "Chuck", Side.US, M.KIDNAP, "Ivan", 120 );
			SpyItem comrade = Spy( "Boris", Side.SOVIET, M.KIDNAP, "Ivan", 150 );
			SpyItem ivan = Spy( "Ivan", Side.SOVIET, aVulnerables: V.KIDNAPPING );
			Location paris = City( "Paris", Side.OTHER, chuck, comrade, ivan );

			CombatGroup att = new CombatGroup( ivan, M.KIDNAP, new List<SpyItem> { comrade, chuck }, paris );
			CombatGroup def = new CombatGroup( ivan, M.NONE, new List<SpyItem> { ivan }, paris );
			SpyItem leader;
			SpyItem.KidnapResults rslt = new BattleGroup( BattleGroup.MarkType.UNKNOWN, att, def, new List<string>() )
				.DoKidnapAttack( att, def, new List<string>(), out leader );
			Assert.Same( chuck, leader );
			Assert.Equal( SpyItem.KidnapResults.SUCCESS, rslt );
			Assert.Equal( SpyItem.KidnapResults.SUCCESS, ivan.KidnapResultsValue );
			}

		// J16 End Turn, after the battles (Location.ImproveReadiness): idle attackers and all
		// supporters gain 20 offence (cap 80), a busy attacker none; everyone gains 20 defence
		// (cap 60).
		[Fact]
		public void Readiness_ImprovesAfterBattles()
			{
			NewWork( 1 );
			SpyItem ready = Spy( "Chuck", Side.US, M.ASSASSINATE, "Ivan", 70 );
			SpyItem busy = Spy( "Michael", Side.US, M.SEDUCE, "Ivan", 10 );
			busy.IsBusy = 1;
			SpyItem support = Spy( "Pierra", Side.NATO, M.SUPPORT, "Chuck", 0 );
			support.IsBusy = 1;
			SpyItem idle = Spy( "Ivan", Side.SOVIET );
			idle.DefReadiness = 50;

			City( "Paris", Side.OTHER, ready, busy, support, idle ).ImproveReadiness();

			Assert.Equal( new[] { 80, 10, 20, 0 }, new[] { ready, busy, support, idle }.Select( x => x.OffReadiness ) );
			Assert.Equal( new[] { 40, 40, 40, 60 }, new[] { ready, busy, support, idle }.Select( x => x.DefReadiness ) );
			}

		// J16: the city owner's faction gets +10 (+20 in the two capitals) in every battle roll.
		[Theory]
		[InlineData( "Paris", Side.NATO, Side.US, Side.SOVIET, 10 )]
		[InlineData( "Paris", Side.NATO, Side.SOVIET, Side.US, -10 )]
		[InlineData( "Moscow", Side.SOVIET, Side.WARSAWPACT, Side.US, 20 )]
		[InlineData( "Paris", Side.OTHER, Side.US, Side.SOVIET, 0 )]
		public void LocationAdjustment_ByOwner( string aCity, Side aOwner, Side aAtt, Side aDef, int aAdj )
			{
			NewWork( 1 );
			Location loc = City( aCity, aOwner );
			Assert.Equal( aAdj, new BattleGroup( BattleGroup.MarkType.UNKNOWN, null, null, new List<string>() ).GetLocationAdjustment( loc, aAtt, aDef ) );
			}
		}
	}
