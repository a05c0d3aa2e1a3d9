using ColdWarSpyLib;
using Xunit;
using EType = ColdWarSpyLib.EventItem.EType;
using M = ColdWarSpyLib.SpyItem.MissionType;
using Side = ColdWarSpyLib.Utility.Side;

namespace ColdWarSpy.Tests
	{
	/// <summary>
	/// End Turn steps after the battles that run without drawing. The events step
	/// (EventList.CheckEvents) can't be called under Mono: its signature names WPF types.
	/// </summary>
	public class TurnTests : GameTest
		{
		// J18 Upkeep (PlayerList.UpkeepBuySpy): the surplus over the upkeep of the side's spies is
		// banked; at 1300 a replacement spy is bought for next turn. A shortfall never draws
		// savings down, and the OTHER side pays but gets no spy.
		[Fact]
		public void Upkeep_BuysReplacementSpyAt1300()
			{
			WorkingValues w = NewWork( 1 );
			City( "Paris", Side.OTHER, Spy( "Chuck", Side.US ), Spy( "Michael", Side.US ), Spy( "Ivan", Side.SOVIET ) );
			w.Players = PlayerList.CreatePlayers();
			w.Players.GetSide( Side.US ).BudgetValue = 1500;
			w.Players.GetSide( Side.SOVIET ).SavingsValue = 500;
			w.Players.GetSide( Side.OTHER ).SavingsValue = 1300;

			w.Players.UpkeepBuySpy( w.Locations, w.Events );

			PlayerItem us = w.Players.GetSide( Side.US );
			Assert.Equal( 0, us.SavingsValue );
			Assert.Equal( 1400, us.BudgetValue );
			Assert.Equal( 500, w.Players.GetSide( Side.SOVIET ).SavingsValue );
			Assert.Equal( 0, w.Players.GetSide( Side.OTHER ).SavingsValue );
			EventItem ev = Assert.Single( w.Events.TheListValue );
			Assert.Equal( EType.ADDSPY, ev.ETypeValue );
			Assert.Equal( 4, ev.TurnValue );
			Assert.Equal( Side.US, ev.SpyValue.SideValue );
			Assert.Equal( "Paris", ev.StringArg1Value );
			}

		// J10 Mission Setup opens and J16 End Turn (ResetInvalidSpies): an attack whose target has
		// left the city goes back to NONE with no target and no readiness. End Turn also takes
		// back the ally order; a forced reset takes back the orders of non-US spies, not of US.
		[Fact]
		public void ResetInvalidSpies_ClearsLapsedOrders()
			{
			WorkingValues w = NewWork( 4 );
			SpyItem chuck = Spy( "Chuck", Side.US, M.ASSASSINATE, "Boris", 40 );
			chuck.DoAttack = true;
			SpyItem michael = Spy( "Michael", Side.US, M.ASSASSINATE, "Ivan", 40 );
			SpyItem pierra = Spy( "Pierra", Side.NATO, M.ASSASSINATE, "Ivan", 40 );
			pierra.OrderedAlly = true;
			Location paris = City( "Paris", Side.OTHER, chuck, michael, pierra, Spy( "Ivan", Side.SOVIET ) );

			paris.ResetInvalidSpies( false, false );
			Assert.Equal( M.NONE, chuck.MissionValue );
			Assert.Equal( "", chuck.Target );
			Assert.Equal( 0, chuck.OffReadiness );
			Assert.False( chuck.DoAttack );
			Assert.True( pierra.OrderedAlly );

			w.Locations.ResetInvalidSpies( false, true );
			Assert.False( pierra.OrderedAlly );
			Assert.Equal( M.ASSASSINATE, pierra.MissionValue );

			paris.ResetInvalidSpies( true, false );
			Assert.Equal( M.NONE, pierra.MissionValue );
			Assert.Equal( M.ASSASSINATE, michael.MissionValue );
			}
		}
	}
