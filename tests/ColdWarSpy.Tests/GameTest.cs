using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ColdWarSpyLib;
using Xunit;

// Utility.Work, Utility.rnd and settings.txt are global: no two tests may run at once.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace ColdWarSpy.Tests
	{
	/// <summary>
	/// Base of every test class. The program reads FigureList.xml, the sounds and settings.txt
	/// from the current directory, so it is set to the output folder before Utility is touched.
	/// </summary>
	public abstract class GameTest
		{
		static GameTest()
			{
			Directory.SetCurrentDirectory( AppDomain.CurrentDomain.BaseDirectory );
			}

		/// <summary>
		/// An empty game (as after New Game, before spies are placed) on the given rule set.
		/// </summary>
		protected static WorkingValues NewWork( int aRuleSet )
			{
			Utility.Work = new WorkingValues( null );
			Utility.Work.Variations.GameNumberValue = 5;
			Utility.Work.Variations.RuleSetValue = aRuleSet;
			Utility.Work.mTurn = 3;
			return Utility.Work;
			}

		protected static Location City( string aName, Utility.Side aOwner, params SpyItem[] aSpies )
			{
			Location loc = new Location { Name = aName, Owner = aOwner };
			foreach( SpyItem si in aSpies )
				loc.Spies.TheListValue.Add( si );
			Utility.Work.Locations.Items.Add( loc );
			return loc;
			}

		/// <summary>
		/// New Game as BoardUc.Init does it: Work = new WorkingValues(), then
		/// Work.ReadFile(scn.xml, true), which runs RandomGame.CreateRandomGame and Set. Mono can't
		/// build the XmlSerializer for WorkingValues (SpyItem has constructors with WPF
		/// parameters), so the cities of the shipped scn.xml are read here with XDocument.
		/// </summary>
		protected static WorkingValues NewGame( int aGameNumber, int aRuleSet )
			{
			new VariationList { GameNumberValue = aGameNumber, RuleSetValue = aRuleSet }.WriteGameSettings();
			WorkingValues scn = new WorkingValues( null );
			foreach( XElement x in XDocument.Load( "Scenarios/scn.xml" ).Descendants( "Location" ) )
				{
				XElement pt = x.Element( "AbsoluteLocation" );
				scn.Locations.Items.Add( new Location { Name = (string)x.Element( "Name" ),
					Owner = (Utility.Side)Enum.Parse( typeof( Utility.Side ), (string)x.Element( "Owner" ) ),
					AbsoluteLocation = new System.Windows.Point( (double)pt.Element( "X" ), (double)pt.Element( "Y" ) ) } );
				}
			Utility.Work = new WorkingValues();
			Utility.Work.Set( RandomGame.CreateRandomGame( scn ) );
			return Utility.Work;
			}

		private static int mNextId = 1;

		/// <summary>
		/// An identified agent with 60 HP, made through SpyItem.SetCommon (the constructors that
		/// draw need WPF).
		/// </summary>
		protected static SpyItem Spy( string aName, Utility.Side aSide, SpyItem.MissionType aMission = SpyItem.MissionType.NONE,
			string aTarget = "", int aReadiness = 0, params SpyItem.Vulnerability[] aVulnerables )
			{
			SpyItem si = new SpyItem();
			si.SetCommon( mNextId++, aName, aName, new SpyHistoryList(), new List<SpyItem.Vulnerability>( aVulnerables ), SpyItem.Gender.MALE,
				SpyItem.MissionType.NONE, 1, 0, SpyItem.UnitType.AGENT, "man01", "man01", aSide, aSide, aMission, aTarget,
				new System.Windows.Point( 0, 0 ), 60, 60, SpyItem.IdentificationLevel.FULLY, aReadiness, 20,
				SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL );
			return si;
			}
		}
	}
