using System.Collections.Generic;
using System.Linq;
using ColdWarSpyLib;
using Xunit;
using EType = ColdWarSpyLib.EventItem.EType;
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

		// J16 End Turn, after the movement animation (MainWindow.TeleportSpyList builds
		// TELEPORT_SPIES, END_TURN, END_CHECKS; HandleWaitState reads the first item, WaitPopper
		// moves it to the completed list, until the list is empty).
		[Fact]
		public void WaitStateChain_RunsInOrder()
			{
			List<Utility.WaitState> order = new List<Utility.WaitState> { Utility.WaitState.TELEPORT_SPIES, Utility.WaitState.END_TURN, Utility.WaitState.END_CHECKS };
			WaitStateWithArgList chain = new WaitStateWithArgList( new WaitStateWithArg( order[0] ), new WaitStateWithArg( order[1] ), new WaitStateWithArg( order[2] ) );
			List<Utility.WaitState> run = new List<Utility.WaitState>();
			while( chain.GetCount() > 0 )
				{
				WaitStateWithArg first = chain.GetFirstItem();
				Assert.Same( first, chain.MoveFirstItemToCompleted() );
				run.Add( first.CurrentState );
				}

			Assert.Equal( order, run );
			Assert.Equal( order, chain.CompletedItems.Select( x => x.CurrentState ).ToList() );
			Assert.Null( chain.GetFirstItem() );
			Assert.Null( chain.MoveFirstItemToCompleted() );
			Assert.Equal( 3, chain.CompletedItems.Count );
			}
		}
	}
