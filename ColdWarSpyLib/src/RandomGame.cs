/*
 * Builds a new randomized scenario from a copy of an existing WorkingValues. It empties every
 * location, places the starting spies and the KGB Leader objective straight onto the map, then
 * fills the event list with timed arrivals, objectives, moves and removals. CreateRandomGame calls
 * NewGame, which runs AddStartingSpies and then AddEvents. AddEvents takes a fixed list for game
 * numbers 1-4 or draws from random pools, walks that list through AddEventToList to the story
 * builders while a shared turn counter moves forward, and then adds the surgery, promotion,
 * evaluation and replacement events that depend on the rule set. The builders read the rule set,
 * the game number and the current event list through Utility.Work, so Utility.Work must point at
 * the new game's variations and events before any builder or name picker runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommonLib;
using NLog;
using Side = ColdWarSpyLib.Utility.Side;

namespace ColdWarSpyLib
{
   /// <summary>
   /// Keeps no per-game instance state beyond the static logger. All game data moves through
   /// parameters and the shared Utility.Work, so the private builders can run on a throwaway
   /// instance made by CreateRandomGame. The public static helpers for spies, objectives,
   /// vulnerabilities, names, figures and locations need no instance at all.
   /// </summary>
   public class RandomGame
   {
      /// <summary>
      /// Shared by every instance. AddDelicateEvents and AddExplosiveEvents write the randomly
      /// chosen cities to it at Info level when they place their spies.
      /// </summary>
      static private Logger logger = LogManager.GetCurrentClassLogger();

      /// <summary>
      /// Keys for the timeline lists. StandardGameEvents and the fixed game lists hold EventSort
      /// entries of these types, and AddEventToList maps each type to its builder and to the turn
      /// gap that follows it. A value that reaches the default branch there adds nothing, but the
      /// turn counter still moves on.
      /// </summary>
      public enum EventType
      {
         ADD_USSPY, ADD_USSPY2, ADD_CONDITIONAL, ADD_NATOSPY, CUBAN, COMMISSAR, HELSINKI_PAIR, SKIINDUSTRY, BANK, SARAJEVO_PAIR, POWERPLANT, CITYHALL,
         DEFECTOR, DEFECTORA, LONELYA, DIPLOMAT, EXPOSE_SPY, EXPLOSIVE, EXPLOSIVEF, EXPLOSIVEM, DELICATE_AGENT, SON_AGENT, ROYAL_AGENT, GREEKACTRESS,
         HATER_PAIR, MARTHATCHER, MADSCI, MASTERMIND, MONEYMASTERS, WASH_PROTEST, WAR_PROTEST, TAX_PROTEST, PRESK, PRESR, POPE, RETIRED, RETRIBUTION,
         SON, SOV_ARMOR, WP_ARMOR, UNIX, DIAMOND1, DIAMOND2, ANY_OPP, POWER_WOMAN, VOLCANO, ANY_OPEC, ANY_REACTOR
      }


      /// <summary>
      /// This pairs an event type with a sort key. A lower Score places the event earlier in the
      /// game timeline.
      /// </summary>
      public class EventSort		// Sorting emails by priority order...
      {
         /// <summary>
         /// The event type AddEventToList dispatches on. GetGameEvents matches disallowed entries
         /// against candidates by this field alone, so two entries with the same Ev count as the
         /// same event whatever their scores.
         /// </summary>
         public EventType Ev { get; set; }
         /// <summary>
         /// Read only through ScoreCompare when StandardGameEvents sorts its combined list. The
         /// band each pool draws from decides roughly where an event lands in the timeline.
         /// </summary>
         public int Score { get; set; }

         /// <summary>
         /// Gives a readable form such as "Ev=CUBAN, Score=12".
         /// </summary>
         public override string ToString()
         {
            return $"Ev={Ev}, Score={Score}";
         }
      }

      /// <summary>
      /// This builds a fresh scenario from aFromScen. Starting spies are placed directly on
      /// locations, and everything else is scheduled as timed events.
      /// </summary>
      public static WorkingValues CreateRandomGame(WorkingValues aFromScen)
      {
         // One fresh instance per call is enough, because the object holds nothing from an earlier
         // game. Every result goes into the WorkingValues that NewGame returns.
         RandomGame randomGame = new RandomGame();
         return randomGame.NewGame(aFromScen);
      }

      //*************************************
      // NewGame -- Create emails for new game
      //*************************************
      private WorkingValues NewGame(WorkingValues aFromScen)
      {
         // Spies are cleared before any placement, because the name pickers exclude every name
         // already on the map.
         WorkingValues w = new WorkingValues(aFromScen);
         w.Locations.MakeLocationsSpyless();
         // The victory condition must be new and empty before AddStartingSpies runs, because that
         // method adds the KGB Leader kill condition to it.
         w.Victory = new VictoryCondition();
         // w.Variations gets a new list here in place of whatever the copy held. The game number
         // and rule set read by every builder below come from this list once Utility.Work points
         // at it.
         w.Variations = VariationList.CreateVariationsByGameNumber();
         // These must be set before spies or events are created. VariationIdent, the rule-set
         // checks and the name exclusions (event names too) all read Utility.Work rather than w.
         Utility.Work.Variations = w.Variations;
         Utility.Work.Events = w.Events;

         // Starting spies go onto the map before any event is built. The event name pickers
         // exclude both names of every placed spy, so no scheduled spy can reuse a starting spy's
         // real or public name.
         AddStartingSpies(w.Locations, w.Victory);
         // The returned last turn is only a default. The TURNxx checks below can replace it.
         int lastTurn = AddEvents(w.Locations, w.Events);
         w.Offmap.Reset();

         // The copied scenario may be part-way through a game, so the turn counter goes back to 1.
         // That is the turn every start event was scheduled for.
         w.mTurn = 1;
         w.mOrderedAlly = false;

         // Players are created after the map is filled. CreateBudget receives locations that
         // already hold every starting spy.
         w.Players = PlayerList.CreatePlayers();
         w.Players.CreateBudget(w.Locations);

         // A turn-limit variation overrides the last turn derived from the event timeline. The
         // checks run in order, so the shortest limit present wins.
         if (w.GetVType(VariationItem.VType.TURN10) != null)
            w.mLastTurn = 10;
         else if (w.GetVType(VariationItem.VType.TURN15) != null)
            w.mLastTurn = 15;
         else if (w.GetVType(VariationItem.VType.TURN20) != null)
            w.mLastTurn = 20;
         else if (w.GetVType(VariationItem.VType.TURN25) != null)
            w.mLastTurn = 25;
         else
            w.mLastTurn = lastTurn;
         return w;
      }

      /// <summary>
      /// This fills the event list for the current game number and returns the last turn implied by
      /// the timeline.
      /// </summary>
      private int AddEvents(LocationList locations, EventList aEvents)
      {
         // aEvents is the same object as Utility.Work.Events, so clearing it also clears the event
         // names that GetRandomMaleName and GetRandomFemaleName exclude. Only names scheduled from
         // here on restrict the pickers.
         aEvents.Reset();
         List<EventSort> gameEvents;
         // Every branch below assigns this through its out parameter, so the empty list made here
         // is replaced before use.
         List<EventSort> startEvents = new List<EventSort>();        // Game events with greater start prob...
         // Game numbers 1 to 4 take hand-written timelines that run in the order listed. Any other
         // value builds a random timeline from pools sized by the rule set.
         if (Utility.Work.Variations.GameNumberValue == 1)
            gameEvents = FirstGameEvents(out startEvents);
         else if (Utility.Work.Variations.GameNumberValue == 2)
            gameEvents = SecondGameEvents(out startEvents);
         else if (Utility.Work.Variations.GameNumberValue == 3)
            gameEvents = ThirdGameEvents(out startEvents);
         else if (Utility.Work.Variations.GameNumberValue == 4)
            gameEvents = FourthGameEvents(out startEvents);
         else
            gameEvents = StandardGameEvents(out startEvents);

         // Every start event is scheduled on turn 1. The local is reset on each pass because
         // AddEventToList advances it by reference.
         for (int i = 0; i < startEvents.Count; i++)
         {
            int turn = 1;
            AddEventToList(startEvents[i], ref turn, locations, aEvents);
         }
         // Timed game events begin on turn 3, and each one moves the shared counter forward by 1-3
         // turns.
         int next = 3;
         // Each pass hands next by reference, so an event's turn is the counter's value before its
         // own gap is added. For example, with gaps of 2, 1 and 3 the first three events fall on
         // turns 3, 5 and 6, and next is left at 9.
         for (int i = 0; i < gameEvents.Count; i++)
         {
            AddEventToList(gameEvents[i], ref next, locations, aEvents);
         }
         // Surgery and promotion turns are absolute, spread over turns 2 to 28. They do not depend
         // on next, so they fall on the same range of turns however long the timeline grew.
         AddSurgeryEvents(aEvents);
         AddPromotionEvents(aEvents);

         // This expose event on turn 3 is added in every game. It comes on top of any EXPOSE_SPY
         // drawn from the non-location pool, and turn 3 is also the slot of the first timed event.
         AddExposeEvent(locations, aEvents, 3, Utility.Side.OTHER, "An unidentified spy has been exposed.");

         // The last turn is seven turns after the slot following the final game event. For
         // example, if next reached 25, the last turn is 32, and evaluations run up to turn 31.
         // NewGame can still override this with a TURNxx variation.
         int lastTurn = next + 7;
         AddEvaluationEvents(aEvents, lastTurn-1);

         // Add some additional MissionChange successes...
         int changeTurn = Utility.rnd.Next(5) + 5;
         while (changeTurn < (lastTurn - 1))
         {
            // Each replacement carries no spy and is filed under Side.OTHER. As with the
            // evaluation, surgery and promotion events, the turn is passed twice.
            EventItem ev = new EventItem(EventItem.EType.REPLACE_OTHER, Utility.Side.OTHER, false, changeTurn, "", "",
                 changeTurn, null, "", "");
            aEvents.AddItem(ev);
            changeTurn += 5;
         }

         return lastTurn;
      }
      private void AddEvaluationEvents(EventList aEvents, int aEndTurn)
      {
         // Rule sets 1 and 2 get no evaluations at all.
         if (Utility.Work.Variations.RuleSetValue < 3)
            return;
         // Rule set 3 spaces major evaluations 6 turns apart and minor ones 8. Rule set 4 and up
         // uses 4 and 6. For example, at rule set 3 with an end turn of 20, the majors fall on 6,
         // 12 and 18 and the minors on 8 and 16.
         int evalMajorTurnDelta = Utility.Work.Variations.RuleSetValue < 4 ? 6 : 4;
         int evalMinorTurnDelta = Utility.Work.Variations.RuleSetValue < 4 ? 8 : 6;
         // The loop starts at 1 and stays below aEndTurn, so turn 0 never matches the modulus and
         // no evaluation lands on the end turn itself.
         for (int nextTurn = 1; nextTurn < aEndTurn; nextTurn++)
         {
            // The major and minor checks are independent, so a turn divisible by both gaps gets
            // both events. At rule set 4, for example, turn 12 gets a US major and a NATO minor
            // evaluation.
            if (nextTurn % evalMajorTurnDelta == 0)
            {
               EventItem ev = new EventItem(EventItem.EType.EVAL_MAJOR, Utility.Side.US, false, nextTurn, "", "",
                    nextTurn, null, "", "");
               aEvents.AddItem(ev);
            }
            if (nextTurn % evalMinorTurnDelta == 0)
            {
               EventItem ev = new EventItem(EventItem.EType.EVAL_MINOR, Utility.Side.NATO, false, nextTurn, "", "",
                    nextTurn, null, "", "");
               aEvents.AddItem(ev);
            }
         }
      }

      /// <summary>
      /// Rule set 3 gets one US promotion on turn 14-18. Rule set 4 and up gets a promotion on turn
      /// 2 and a training event on turn 17-21.
      /// </summary>
      private void AddPromotionEvents(EventList aEvents)
      {
         // Rule sets 1 and 2 get neither a promotion nor a training event.
         if (Utility.Work.Variations.RuleSetValue < 3)
            return;

         int nextTurn;
         EventItem ev;
         if (Utility.Work.Variations.RuleSetValue == 3)
         {
            nextTurn = 14 + Utility.rnd.Next(5);
            ev = new EventItem(EventItem.EType.PROMOTE_SPY, Utility.Side.US, false, nextTurn, "", "",
                 nextTurn, null, "", "");
            aEvents.AddItem(ev);
         }
         else
         {
            // From rule set 4 the promotion comes on turn 2. That is before any timed game event,
            // since those start on turn 3.
            nextTurn = 2;
            ev = new EventItem(EventItem.EType.PROMOTE_SPY, Utility.Side.US, false, nextTurn, "", "",
                 nextTurn, null, "", "");
            aEvents.AddItem(ev);

            // 17 plus 0-4 gives turn 17-21. The training event is filed under the US side, like
            // the promotion.
            nextTurn = 17 + Utility.rnd.Next(5);
            ev = new EventItem(EventItem.EType.TRAIN_SPY, Utility.Side.US, false, nextTurn, "", "",
                 nextTurn, null, "", "");
            aEvents.AddItem(ev);
         }
      }
      /// <summary>
      /// US surgery falls on turn 14-18 and Soviet surgery on 16-20. From rule set 4, NATO surgery
      /// falls on 24-28, with a double agent on 18-22.
      /// </summary>
      private void AddSurgeryEvents(EventList aEvents)
      {
         // Rule sets 1 and 2 get no surgery or double-agent events.
         if (Utility.Work.Variations.RuleSetValue < 3)
            return;

         // Americans always... ending mid-late-game...
         int nextTurn = 14 + Utility.rnd.Next(5); ;
         EventItem ev = new EventItem(EventItem.EType.SURGERY, Utility.Side.US, false, nextTurn, "", "",
              nextTurn, null, "", "");
         aEvents.AddItem(ev);

         // Soviets after americans via carelessness...
         nextTurn = 16 + Utility.rnd.Next(5);
         ev = new EventItem(EventItem.EType.SURGERY, Utility.Side.SOVIET, false, nextTurn, "", "",
              nextTurn, null, "", "");
         aEvents.AddItem(ev);

         // Rule set 3 stops here, after the US and Soviet surgeries.
         if (Utility.Work.Variations.RuleSetValue < 4)
            return;

         // NATO gets surgery after another mid-late season, caused by KGB double-agent...
         nextTurn = 24 + Utility.rnd.Next(5);
         ev = new EventItem(EventItem.EType.SURGERY, Utility.Side.NATO, false, nextTurn, "", "",
              nextTurn, null, "", "");
         aEvents.AddItem(ev);

         // The double agent is added after the NATO surgery in the list, but its turn of 18-22 is
         // earlier than that surgery's 24-28.
         nextTurn = 18 + Utility.rnd.Next(5);
         ev = new EventItem(EventItem.EType.DOUBLE_AGENT, Utility.Side.NATO, false, nextTurn, "", "",
              nextTurn, null, "", "");
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Passes the current turn by value to the builder it picks. Anything a builder schedules
      /// later, such as arrivals at +1 or +2, moves or removals, is an offset from this turn and
      /// does not move the shared counter. Only the gap added at the end does that.
      /// </summary>
      private void AddEventToList(EventSort aEventSort, ref int turn, LocationList locations, EventList aEvents)
      {
         EventType evType = aEventSort.Ev;
         switch (evType)
         {
            case EventType.ADD_USSPY:
               // Max, like Juanita below, uses a fixed name as both real and public name. The spy
               // arrives in Washington fully identified at level 1, and the identification is not
               // passed through VariationIdent.
               AddSpyEvent(locations, aEvents, turn, "Max", "Max", "man09",
                  "genericmale", SpyItem.Gender.MALE, Side.US, Side.US,
                  1, SpyItem.MissionType.NONE, SpyItem.IdentificationLevel.FULLY,
                  "Washington", "A US spy has arrived in Washington.", "");
               break;
            case EventType.ADD_USSPY2:
               AddSpyEvent(locations, aEvents, turn, "Juanita", "Juanita", "woman01",
                  "genericfemale", SpyItem.Gender.FEMALE, Side.US, Side.US,
                  1, SpyItem.MissionType.NONE, SpyItem.IdentificationLevel.FULLY,
                  "Washington", "A US spy has arrived in Washington.", "");
               break;
            case EventType.ADD_CONDITIONAL:
               AddConditionalSpyEvent(aEvents, turn, locations);
               break;
            case EventType.ADD_NATOSPY:
               // The public name is drawn with spyName1 excluded, so the NATO spy's two names
               // differ. Both also avoid the names on the map and in the event list.
               string spyName1 = GetRandomMaleName(locations, null);
               AddSpyEvent(locations, aEvents, turn, spyName1, GetRandomMaleName(locations, new List<string>() { spyName1 }), GetRandomMaleFigureName(), "genericmale", SpyItem.Gender.MALE, Side.NATO, Side.NATO,
                 1, SpyItem.MissionType.NONE, SpyItem.IdentificationLevel.MOSTLY,
                 "London", "A NATO spy has arrived in London.", "");
               break;
            case EventType.DIAMOND1:
               // Both Diamond events build the same level-2 seducer off the map. Only the side and
               // the message differ: US for DIAMOND1, Soviet for DIAMOND2.
               AddDiamondEvent(locations, aEvents, turn, Side.US, "Diamond is on her way.");
               break;
            case EventType.DIAMOND2:
               AddDiamondEvent(locations, aEvents, turn, Side.SOVIET, "Something bad is about to happen.");
               break;
            case EventType.DEFECTORA:	// Chapman or LonelyA
               // AddDefectorEvents picks one of two defector stories itself, so this event type
               // does not decide which objective appears.
               AddDefectorEvents(locations, aEvents, turn);
               break;
            case EventType.DIPLOMAT:
               AddDiplomatEvents(locations, aEvents, turn);
               break;
            case EventType.EXPLOSIVE:
               // The explosive story is skipped at rule sets 1 and 2. The protest, Power Woman,
               // Greek actress, volcano, pair and armor cases below use the same kind of gate,
               // each with its own minimum rule set.
               if (Utility.Work.Variations.RuleSetValue > 2)
                  AddExplosiveEvents(locations, aEvents, turn);
               break;
            case EventType.DELICATE_AGENT:
               AddDelicateEvents(locations, aEvents, turn);
               break;
            case EventType.EXPOSE_SPY:
               // Same call as the turn-3 expose event in AddEvents, only at this event's slot in
               // the timeline.
               AddExposeEvent(locations, aEvents, turn, Side.OTHER, "An unidentified spy has been exposed.");
               break;
            case EventType.WASH_PROTEST:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddProtestEvents(locations, aEvents, turn);
               break;
            case EventType.MASTERMIND:
               AddMastermindEvents(locations, aEvents, turn);
               break;
            case EventType.POPE:
               AddPopeEvents(locations, aEvents, turn);
               break;
            case EventType.POWER_WOMAN:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddPowerWomanEvents(locations, aEvents, turn);
               break;
            case EventType.CUBAN:
               AddCubanEvents(locations, aEvents, turn);
               break;
            case EventType.ANY_OPP:
               AddOppositionEvents(locations, aEvents, turn);
               break;
            case EventType.ANY_OPEC:
               AddOpecEvents(locations, aEvents, turn);
               break;
            case EventType.ANY_REACTOR:
               AddReactorEvents(locations, aEvents, turn);
               break;
            case EventType.UNIX:
               AddUnixEvents(locations, aEvents, turn);
               break;
            case EventType.PRESK:
               AddPresidentEvents(locations, aEvents, turn);
               break;
            case EventType.PRESR:
               AddPresidentREvents(locations, aEvents, turn);
               break;
            case EventType.MARTHATCHER:
               AddMargaretThatcherEvents(locations, aEvents, turn);
               break;
            case EventType.COMMISSAR:
               AddCommissarEvents(locations, aEvents, turn);
               break;
            case EventType.MADSCI:
               AddMadScientistEvents(locations, aEvents, turn);
               break;
            case EventType.MONEYMASTERS:
               // Money Masters checks the rule set inside its builder, as the opposition, OPEC and
               // reactor builders do, rather than here.
               AddMoneyMasterEvents(locations, aEvents, turn);
               break;
            case EventType.RETIRED:
               AddRetiredSpyEvents(locations, aEvents, turn);
               break;
            case EventType.RETRIBUTION:
               AddRetributionEvents(locations, aEvents, turn);
               break;
            case EventType.GREEKACTRESS:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddGreekActressEvents(locations, aEvents, turn);
               break;
            case EventType.VOLCANO:
               if (Utility.Work.Variations.RuleSetValue > 2)
                  AddVolcanoEvents(locations, aEvents, turn);
               break;
            case EventType.SARAJEVO_PAIR:
               if (Utility.Work.Variations.RuleSetValue > 2)
                  AddSarajevoPairEvents(locations, aEvents, turn);
               break;
            case EventType.HATER_PAIR:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddHaterPairEvents(locations, aEvents, turn);
               break;
            case EventType.HELSINKI_PAIR:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddHelsinkiPairEvents(locations, aEvents, turn);
               break;
            case EventType.SON:
               AddSonEvents(locations, aEvents, turn);
               break;
            case EventType.SOV_ARMOR:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddArmorEvent(locations, aEvents, turn, "Leningrad", "Soviet Armor", Utility.Side.SOVIET);
               break;
            case EventType.WP_ARMOR:
               if (Utility.Work.Variations.RuleSetValue > 1)
                  AddArmorEvent(locations, aEvents, turn, "Sarajevo", "Warsaw Pact Armor", Utility.Side.WARSAWPACT);
               break;
            default:
               break;
         }
         // The turn counter advances even when a rule-set check above skipped the event, so a
         // skipped event still uses up its slot in the timeline.
         turn += NextTurnIncrement(evType);
      }

      /// <summary>
      /// Returns the gap between this event and the next one on the shared counter, 1 to 3 turns,
      /// using a single roll per call.
      /// </summary>
      private int NextTurnIncrement(EventType et)
      {
         // Spy arrivals and DIAMOND1 never take the 3-turn gap. At rule set 3, for example, a roll
         // of 30 gives 3 after CUBAN but 1 after ADD_USSPY. So up to rule set 4 these types get a
         // 2-turn gap 49% of the time and a 1-turn gap 51%.
         bool skipOne = (et == EventType.ADD_CONDITIONAL || et == EventType.ADD_NATOSPY || et == EventType.ADD_USSPY || et == EventType.ADD_USSPY2 || et == EventType.DIAMOND1);
         int sel = Utility.rnd.Next(100);
         int diff;
         // With rule set 4 or lower, a roll of 51-99 gives a gap of 2, 26-50 gives 3, and 0-25
         // gives 1. That works out to 49%, 25% and 26%.
         if (sel > 50 || Utility.Work.Variations.RuleSetValue > 4)
         {
            // Above rule set 4, rolls of 76-99 give a gap of 1 and everything else gives 2. Events
            // come faster and the game ends sooner.
            if (sel > 75 && Utility.Work.Variations.RuleSetValue > 4)
               diff = 1;
            else
               diff = 2;
         }
         else if (sel > 25 && !skipOne)
            diff = 3;
         else
            diff = 1;
         return diff;
      }

      /// <summary>
      /// A conditional add carries no SpyItem and no location. The event itself names no spy; only
      /// the turn, the US side and the description are set.
      /// </summary>
      private void AddConditionalSpyEvent(EventList aEvents, int turn, LocationList locations)
      {
         EventItem ev = new EventItem(EventItem.EType.ADDCONDITIONAL, Utility.Side.US, false, turn, "", "", turn,
            null, "possible spy add", "");
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the random timeline. It picks two turn-1 start events, then early, mid, late and
      /// non-location events plus the two US spy events, and sorts them by score into one ordered
      /// list.
      /// </summary>
      private List<EventSort> StandardGameEvents(out List<EventSort> aStartEvents)
      {
         // The start events are passed as the disallowed list to every pool below, so no event
         // type shows up both on turn 1 and later in the timeline.
         aStartEvents = PickStartEvents(2);

         // Rule set 5 and above share the last branch, so every value above 4 draws the largest
         // counts.
         int ruleSet = Utility.Work.Variations.RuleSetValue;
         List<EventSort> early, mid, late, nonLoc;
         if (ruleSet == 1)       // 2 early, 4 mid, 2 late, 2x2 non-location
         {
            early = GetEarlyEvents(2, aStartEvents);
            mid = GetMidEvents(4, aStartEvents);
            late = GetLateEvents(2, aStartEvents);
            nonLoc = GetNonLocationEvents(2, aStartEvents);
         }
         else if (ruleSet == 2)  // 3 early, 4 mid, 2 late, 2x2 non-location
         {
            early = GetEarlyEvents(3, aStartEvents);
            mid = GetMidEvents(4, aStartEvents);
            late = GetLateEvents(2, aStartEvents);
            nonLoc = GetNonLocationEvents(2, aStartEvents);
         }
         else if (ruleSet == 3)  // 3 early, 5 mid, 2 late, 2x2 non-location
         {
            early = GetEarlyEvents(3, aStartEvents);
            mid = GetMidEvents(5, aStartEvents);
            late = GetLateEvents(2, aStartEvents);
            nonLoc = GetNonLocationEvents(2, aStartEvents);
         }
         else if (ruleSet == 4)  // 3 early, 6 mid, 2 late, 3 non-location
         {
            early = GetEarlyEvents(3, aStartEvents);
            mid = GetMidEvents(6, aStartEvents);
            late = GetLateEvents(2, aStartEvents);
            nonLoc = GetNonLocationEvents(3, aStartEvents);
         }
         else  // 4 early, 7 mid, 3 late, 4 non-location
         {
            early = GetEarlyEvents(4, aStartEvents);
            mid = GetMidEvents(7, aStartEvents);
            late = GetLateEvents(3, aStartEvents);
            nonLoc = GetNonLocationEvents(4, aStartEvents);
         }
         // For example, rule set 3 yields 3 + 5 + 2 + 2 picks plus the two spy events, 14 timed
         // events in all. Starting from 3 with gaps of 1-3, next ends between 17 and 45, so the
         // default last turn is 24-52.
         List<EventSort> gameEvents = new List<EventSort>();
         // No event type appears in more than one of the four pools, and the start types are
         // removed from each of them. So every type occurs at most once in a random game.
         gameEvents.AddRange(early);
         gameEvents.AddRange(mid);
         gameEvents.AddRange(late);
         gameEvents.AddRange(nonLoc);
         // These score bands decide the order after sorting. Early events take 0-29, mid 20-69
         // (Power Woman 30-79), late 60-89, non-location 0-89, the US spy 0-29 and the conditional
         // spy 30-59. The bands overlap, so neighbouring groups can mix.
         gameEvents.Add(new EventSort() { Ev = EventType.ADD_USSPY, Score = Utility.rnd.Next(30) });
         gameEvents.Add(new EventSort() { Ev = EventType.ADD_CONDITIONAL, Score = Utility.rnd.Next(30) + 30 });
         // Sorting goes by ascending score, and the position in the sorted list then fixes the
         // turn in AddEventToList. List.Sort is not stable, so equal scores may come out in any
         // order.
         gameEvents.Sort(ScoreCompare);
         return gameEvents;
      }

      /// <summary>
      /// Builds a new start pool on each call, removes the types that add nothing at rule set 1,
      /// and then draws aCount entries without repeats. All scores are 0 because start events are
      /// never sorted.
      /// </summary>
      public List<EventSort> PickStartEvents(int aCount)
      {
         List<EventSort> startEvents = new List<EventSort>()
            {
             new EventSort() { Ev=EventType.CUBAN, Score= 0 },
             new EventSort() { Ev=EventType.WASH_PROTEST, Score= 0 },
             new EventSort() { Ev=EventType.MASTERMIND, Score= 0 },
             new EventSort() { Ev=EventType.POPE, Score= 0 },
             new EventSort() { Ev=EventType.COMMISSAR, Score= 0 },
             new EventSort() { Ev=EventType.MARTHATCHER, Score= 0 },
             new EventSort() { Ev=EventType.PRESK, Score= 0 },
             new EventSort() { Ev=EventType.SON, Score= 0 },
             new EventSort() { Ev=EventType.GREEKACTRESS, Score= 0 }
            };
         // Rule set 1 takes Greek Actress and the Washington protest out of the start pool. Their
         // handlers in AddEventToList only add anything above rule set 1, so they would leave an
         // empty turn-1 slot.
         if (Utility.Work.Variations.RuleSetValue < 2)
         {
            EventSort es = startEvents.Find(x => x.Ev == EventType.GREEKACTRESS);
            if (es != null)
               startEvents.Remove(es);
            es = startEvents.Find(x => x.Ev == EventType.WASH_PROTEST);
            if (es != null)
               startEvents.Remove(es);
         }
         // The disallowed list is empty because the start pool is drawn before any other pool. At
         // rule set 1, seven candidates remain for the two picks.
         return GetGameEvents(aCount, startEvents, new List<EventSort>());
      }

      /// <summary>
      /// Each call builds the list anew with fresh scores, so the in-place removals in
      /// GetGameEvents never carry over into another game. Early scores run 0-29. ANY_OPEC and
      /// WP_ARMOR can be drawn at any rule set, even where their builders add nothing.
      /// </summary>
      private List<EventSort> GetEarlyEvents(int aCount, List<EventSort> aDisallowedEvents)
      {
         List<EventSort> earlyEvents = new List<EventSort>()
            {
             new EventSort() { Ev=EventType.ANY_OPEC, Score= Utility.rnd.Next(30) },
             new EventSort() { Ev=EventType.DIAMOND1, Score= Utility.rnd.Next(30) },
             new EventSort() { Ev=EventType.WP_ARMOR, Score= Utility.rnd.Next(30) },
             new EventSort() { Ev=EventType.CUBAN, Score= Utility.rnd.Next(30) },
             new EventSort() { Ev=EventType.PRESK, Score= Utility.rnd.Next(30) },
             new EventSort() { Ev=EventType.WASH_PROTEST, Score= Utility.rnd.Next(30) }
            };
         return GetGameEvents(aCount, earlyEvents, aDisallowedEvents);
      }

      private List<EventSort> GetMidEvents(int aCount, List<EventSort> aDisallowedEvents)
      {
         // Most mid scores run 20-69. ANY_OPP uses 20-49 and POWER_WOMAN 30-79, so Power Woman
         // never sorts below a score of 30.
         List<EventSort> midEvents = new List<EventSort>()
            {
             new EventSort() { Ev=EventType.ANY_OPP, Score= Utility.rnd.Next(30) + 20 },
             new EventSort() { Ev=EventType.RETIRED, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.MARTHATCHER, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.HELSINKI_PAIR, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.POPE, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.SON, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.COMMISSAR, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.DIPLOMAT, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.GREEKACTRESS, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.POWER_WOMAN, Score= Utility.rnd.Next(50) + 30 },
             new EventSort() { Ev=EventType.VOLCANO, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.MADSCI, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.MONEYMASTERS, Score= Utility.rnd.Next(50) + 20 },
             new EventSort() { Ev=EventType.MASTERMIND, Score= Utility.rnd.Next(50) + 20 }
            };
         return GetGameEvents(aCount, midEvents, aDisallowedEvents);
      }

      private List<EventSort> GetLateEvents(int aCount, List<EventSort> aDisallowedEvents)
      {
         // Late scores run 60-89. After sorting, these sit behind every early pick and overlap
         // only the top of the mid and non-location bands.
         List<EventSort> lateEvents = new List<EventSort>()
            {
             new EventSort() { Ev=EventType.ANY_REACTOR, Score= Utility.rnd.Next(30) + 60 },
             new EventSort() { Ev=EventType.SOV_ARMOR, Score= Utility.rnd.Next(30) + 60 },
             new EventSort() { Ev=EventType.SARAJEVO_PAIR, Score= Utility.rnd.Next(30) + 60 },
             new EventSort() { Ev=EventType.PRESR, Score= Utility.rnd.Next(30) + 60 },
             new EventSort() { Ev=EventType.UNIX, Score= Utility.rnd.Next(30) + 60 },
             new EventSort() { Ev=EventType.HATER_PAIR, Score= Utility.rnd.Next(30) + 60 },
             new EventSort() { Ev=EventType.DIAMOND2, Score= Utility.rnd.Next(30) + 60 }
            };
         return GetGameEvents(aCount, lateEvents, aDisallowedEvents);
      }

      private List<EventSort> GetNonLocationEvents(int aCount, List<EventSort> aDisallowedEvents)
      {
         // EXPLOSIVE and DEFECTORA score 10-59, which keeps them off the very first scores. The
         // other entries score 0-89 and can land anywhere in the order.
         List<EventSort> nonLocEvents = new List<EventSort>()
            {
             new EventSort() { Ev=EventType.EXPLOSIVE, Score= 10 + Utility.rnd.Next(50) },
             new EventSort() { Ev=EventType.ADD_USSPY2, Score= Utility.rnd.Next(90) },
             new EventSort() { Ev=EventType.ADD_NATOSPY, Score= Utility.rnd.Next(90) },
             new EventSort() { Ev=EventType.DEFECTORA, Score= 10 + Utility.rnd.Next(50) },
             new EventSort() { Ev=EventType.DELICATE_AGENT, Score= Utility.rnd.Next(90) },
             new EventSort() { Ev=EventType.EXPOSE_SPY, Score= Utility.rnd.Next(90) }
            };
         return GetGameEvents(aCount, nonLocEvents, aDisallowedEvents);
      }
      /// <summary>
      /// The candidate list passed in is changed in place: disallowed types are removed first, then
      /// each pick is removed so it cannot be drawn twice. Only the first entry with a disallowed
      /// type is removed.
      /// </summary>
      private List<EventSort> GetGameEvents(int aCount, List<EventSort> aEvents, List<EventSort> aDisallowedEvents)
      {
         List<EventSort> gameEvents = new List<EventSort>();
         foreach (EventSort esD in aDisallowedEvents)
         {
            EventSort es = aEvents.Find(x => x.Ev == esD.Ev);
            if (es != null)
               aEvents.Remove(es);
         }
         // If the pool runs out, fewer than aCount events come back. An empty pool returns an
         // empty list without error.
         for (int i = 0; i < aCount; i++)
         {
            if (aEvents.Count < 1)
               break;
            // Each remaining candidate is equally likely. Removing it straight after the pick
            // keeps the draw free of repeats.
            EventSort es = aEvents[Utility.rnd.Next(aEvents.Count)];
            gameEvents.Add(es);
            aEvents.Remove(es);
         }
         return gameEvents;
      }

      /// <summary>
      /// Game 1 runs Mastermind and the diplomat on turn 1, then RETIRED on turn 3 and the US spy
      /// 1-3 turns later. The spy's own gap is 1 or 2, so next ends at 5-8 and the default last
      /// turn is 12-15.
      /// </summary>
      private List<EventSort> FirstGameEvents(out List<EventSort> aStartEvents)
      {
         aStartEvents = new List<EventSort>();
         aStartEvents.Add(new EventSort() { Ev = EventType.MASTERMIND, Score = 2 });
         aStartEvents.Add(new EventSort() { Ev = EventType.DIPLOMAT, Score = 2 });

         // The fixed game lists are not sorted, so their Score values are ignored and events run
         // in the order listed.
         return new List<EventSort>()
            {
             new EventSort() { Ev=EventType.RETIRED, Score= Utility.rnd.Next(2)},
             new EventSort() { Ev=EventType.ADD_USSPY, Score= Utility.rnd.Next(30)+10}
            }; ;
      }
      /// <summary>
      /// Game 2 runs the US spy, Son, Diamond and the diplomat in that order from turn 3, after
      /// Mastermind and the PRESK visit on turn 1.
      /// </summary>
      private List<EventSort> SecondGameEvents(out List<EventSort> aStartEvents)
      {
         aStartEvents = new List<EventSort>();
         aStartEvents.Add(new EventSort() { Ev = EventType.MASTERMIND, Score = 2 });
         aStartEvents.Add(new EventSort() { Ev = EventType.PRESK, Score = 2 });
         return new List<EventSort>()
            {
             new EventSort() { Ev=EventType.ADD_USSPY, Score=2 },
             new EventSort() { Ev=EventType.SON, Score=5 },
             new EventSort() { Ev=EventType.DIAMOND1, Score=10 },
             new EventSort() { Ev=EventType.DIPLOMAT, Score=20 }
            }; ;
      }
      /// <summary>
      /// Game 3 is the only timeline that includes RETRIBUTION, which none of the random pools
      /// offer. It follows POWER_WOMAN in this list, and its arrival message refers back to Power
      /// Woman.
      /// </summary>
      private List<EventSort> ThirdGameEvents(out List<EventSort> aStartEvents)
      {
         aStartEvents = new List<EventSort>();
         aStartEvents.Add(new EventSort() { Ev = EventType.POPE, Score = 2 });
         aStartEvents.Add(new EventSort() { Ev = EventType.DIPLOMAT, Score = 2 });
         return new List<EventSort>()
            {
             new EventSort() { Ev=EventType.ADD_USSPY2, Score=2 },
             new EventSort() { Ev=EventType.WP_ARMOR, Score=5 },
             new EventSort() { Ev=EventType.POWER_WOMAN, Score=2 },
             new EventSort() { Ev=EventType.MARTHATCHER, Score=5 },
             new EventSort() { Ev=EventType.DIAMOND2, Score=10 },
             new EventSort() { Ev=EventType.RETRIBUTION, Score=2 },
             new EventSort() { Ev=EventType.ADD_USSPY, Score=2 },
             new EventSort() { Ev=EventType.PRESK, Score=15 },
             new EventSort() { Ev=EventType.ADD_NATOSPY, Score=2 }
            }; ;
      }
      /// <summary>
      /// Game 4 starts with Mastermind and the Washington protest on turn 1. GREEKACTRESS,
      /// SOV_ARMOR and HELSINKI_PAIR in the later list add nothing at rule set 1, but they still
      /// use up their turn slots.
      /// </summary>
      private List<EventSort> FourthGameEvents(out List<EventSort> aStartEvents)
      {
         aStartEvents = new List<EventSort>();
         aStartEvents.Add(new EventSort() { Ev = EventType.MASTERMIND, Score = 2 });
         aStartEvents.Add(new EventSort() { Ev = EventType.WASH_PROTEST, Score = 2 });
         return new List<EventSort>()
            {
             new EventSort() { Ev=EventType.ADD_USSPY, Score=10 },
             new EventSort() { Ev=EventType.CUBAN, Score=20 },
             new EventSort() { Ev=EventType.GREEKACTRESS, Score=20 },
             new EventSort() { Ev=EventType.ADD_NATOSPY, Score=20 },
             new EventSort() { Ev=EventType.SOV_ARMOR, Score=5},
             new EventSort() { Ev=EventType.PRESR, Score=20 },
             new EventSort() { Ev=EventType.MADSCI, Score=Utility.rnd.Next(2) },
             new EventSort() { Ev=EventType.HELSINKI_PAIR, Score=20 }
            }; ;
      }

      /// <summary>
      /// The exposure names no particular spy. The place is the literal "random", the spy slot is
      /// null, and the field where arrival events repeat their turn is 0.
      /// </summary>
      private void AddExposeEvent(LocationList locations, EventList aEvents, int turn, Side aSide, string aDesc)
      {
         EventItem ev = new EventItem(EventItem.EType.EXPOSE_SPY, Utility.Side.OTHER, false, turn, "random", "",
              0, null, aDesc, "");
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Diamond waits off the map as a level-2 female agent with a SEDUCE specialty, whose ID
      /// comes from GetNextSpyId like every unit built here. Her identification goes through
      /// VariationIdent from MOSTLY, and her side and original side are both aSide.
      /// </summary>
      private void AddDiamondEvent(LocationList locations, EventList aEvents, int aTurn, Utility.Side aSide, string aDesc)
      {
         List<SpyItem.Vulnerability> vl = GetStandardVulnerabilities(SpyItem.UnitType.AGENT, null, SpyItem.Gender.FEMALE);
         SpyItem spy = new SpyItem();
         spy.SetCommon(SpyItem.GetNextSpyId(locations), "Diamond", "Diamond", SpyHistoryList.CreateNew(aTurn), vl, SpyItem.Gender.FEMALE,
                  SpyItem.MissionType.SEDUCE, 2, 0, SpyItem.UnitType.AGENT,
                  "woman06", "woman06", aSide, aSide, SpyItem.MissionType.NONE, "", new Point(0, 0),
                  100, 150, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
                  80, 80, SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
         EventItem ev = new EventItem(EventItem.EType.DIAMOND, aSide, false, aTurn, "Offmap", "",
              0, spy, aDesc, "");
         aEvents.AddItem(ev);
      }

      private int ScoreCompare(EventSort x, EventSort y)
      {
         // A plain subtraction works because every score here is a small non-negative number, well
         // short of int overflow.
         return x.Score - y.Score;
      }

      /// <summary>
      /// Builds one of two defector stories. It sets up an objective held off the map, a sighting
      /// of the same named spy in a random city other than Moscow and, outside game 1, a companion
      /// spy. The objective is removed eight turns later.
      /// </summary>
      private void AddDefectorEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // A roll of 61-99 picks Lonely Annjulie, so the odds are about 39% Annjulie and 61%
         // Chapman.
         string defector = (Utility.rnd.Next(100) > 60 ? "Lonely Annjulie" : "Defector Chapman");
         // Easy mode here means game 1, the first fixed timeline.
         bool easyMode = (Utility.Work.Variations.GameNumberValue == 1);
         Location moscow = locations.GetByName("Moscow");
         // Moscow is passed so that the sighting city is not Moscow. loc1 is used again for
         // Chapman's Soviet companion.
         Location loc1 = locations.GetRandomCity(moscow);
         Utility.Side side = Utility.Side.SOVIET;
         string condCL = "Kidnap to Defect";
         string desc = "Communist spy Chapman is considering defecting. Kidnap will assure.";
         string locName = "offmap";
         // The Annjulie branch switches the side to Warsaw Pact, the condition to seduction and
         // the off-map holding place. "Lonely Annjulie" and "Defector Chapman" both have cases in
         // SetObjectiveVulnerabilities.
         if (defector == "Lonely Annjulie")
         {
            side = Utility.Side.WARSAWPACT;
            condCL = "Seduce for Information";
            desc = "WP spy Annjulie has information, if we can seduce her.";
            locName = "offmap3";
         }
         // The objective is level 2 with no specialty, so AddObjectiveEvent gives it a random one.
         // dObj is kept so the removal event refers to this same object.
         SpyItem dObj = AddObjectiveEvent(locations, aEvents, defector, side, "woman11",
             SpyItem.Gender.FEMALE, SpyItem.MissionType.NONE, 2, aTurn, locName, condCL, desc, SpyItem.IdentificationLevel.FULLY);
         // Defector spotted in a city...
         AddSpyEvent(locations, aEvents, aTurn, defector, GetRandomFemaleName(locations, null),
            "woman11", "genericfemale", SpyItem.Gender.FEMALE, side, side,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            loc1.Name, defector + " has been spotted in " + loc1.Name + ".", "" + defector);
         // Add another spy...
         if (!easyMode)
         {
            // Drawn only outside game 1. The companion's public name is drawn with this one
            // excluded, so its two names differ.
            string spyName1 = GetRandomFemaleName(locations, null);
            if (defector == "Lonely Annjulie")
            {
               // Annjulie's neutral companion is placed by GetRandomCity with no city passed,
               // unlike loc1. Chapman's Soviet companion shares loc1 with the defector.
               Location loc2 = locations.GetRandomCity(null);
               AddSpyEvent(locations, aEvents, aTurn, spyName1, GetRandomFemaleName(locations, new List<string>() { spyName1 }),
                     GetRandomFemaleFigureName(), "genericfemale", SpyItem.Gender.FEMALE, Side.OTHER, Side.OTHER,
                     1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
                     loc2.Name, "", "" + defector);
            }
            else    // Offmap2 -> unnamed Soviet spy...
            {
               AddSpyEvent(locations, aEvents, aTurn, spyName1, GetRandomFemaleName(locations, new List<string>() { spyName1 }),
                  "woman10", "genericfemale", SpyItem.Gender.FEMALE, Side.SOVIET, Side.SOVIET,
                  1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
                  loc1.Name, "", "" + defector);
            }
         }
         // The defector objective is removed eight turns after it appears, whether or not it was
         // resolved.
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, side, false, aTurn + 8, defector, "",
              0, dObj, defector + " has decided Communism isn't so bad after all.", defector);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds a protected-agent story: an objective with a KIDNAP specialty, the agent himself
      /// fully identified in a city other than Moscow and, outside game 1, a hostile chaser in
      /// another random city. Roughly 39% of rolls give Your Son, US against Soviets; the rest give
      /// Royal Agent, NATO against Warsaw Pact.
      /// </summary>
      private void AddDelicateEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string delicate = (Utility.rnd.Next(100) > 60 ? "Your Son" : "Royal Agent");
         bool easyMode = (Utility.Work.Variations.GameNumberValue == 1);
         Location moscow = locations.GetByName("Moscow");
         Location city1 = locations.GetRandomCity(moscow);
         SpyItem.Gender gend = SpyItem.Gender.MALE;
         Side side = Utility.Side.US;
         Side sideOther = Utility.Side.SOVIET;
         string msp = "man05";
         string locName = "offmap5";
         string figName = "genericmale";
         // Three distinct male names are drawn up front, each added to used so none repeats. The
         // Royal Agent branch draws three more that also avoid these, so its final names never
         // match the set drawn first.
         string spyName1 = GetRandomMaleName(locations, null);
         List<string> used = new List<string>() { spyName1 };
         string spyName2 = GetRandomMaleName(locations, used);
         used.Add(spyName2);
         string spyName3 = GetRandomMaleName(locations, used);
         used.Add(spyName3);
         string spyFigure = GetRandomMaleFigureName();
         if (delicate == "Royal Agent")
         {
            side = Side.NATO;
            sideOther = Side.WARSAWPACT;
            locName = "offmap6";
            spyName3 = GetRandomMaleName(locations, used);
            used.Add(spyName3);
            spyName1 = GetRandomMaleName(locations, used);
            used.Add(spyName1);
            spyName2 = GetRandomMaleName(locations, used);
            used.Add(spyName2);
         }
         // At level 2 the KIDNAP specialty is kept by AddObjectiveEvent, because only units below
         // level 2 lose a requested specialty.
         AddObjectiveEvent(locations, aEvents, delicate, side, msp,
             gend, SpyItem.MissionType.KIDNAP, 2, aTurn, locName, "Keep agent alive", delicate + " has joined our forces. Losing him would be tragic.", SpyItem.IdentificationLevel.FULLY);
         // delicate spotted in a city...
         AddSpyEvent(locations, aEvents, aTurn, delicate, spyName3,
            msp, figName, gend, side, side,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
            city1.Name, "", "" + delicate);
         // Add chaser...
         if (!easyMode)
         {
            // city1 is drawn again for the chaser, still excluding Moscow, and the choice is
            // logged.
            city1 = locations.GetRandomCity(moscow);
            logger.Info("AddDelicate: Location 2 is '" + city1.Name + "'");
            // The chaser is on the opposing side and starts unidentified unless a variation raises
            // it. spyFigure was drawn once at the top, so the chaser's figure does not depend on
            // the branch.
            AddSpyEvent(locations, aEvents, aTurn, spyName1, spyName2,
                spyFigure, figName, gend, sideOther, sideOther,
                1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
                city1.Name, "", "" + delicate);
         }
      }

      private void AddExplosiveEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // A roll above 60 gives Explosive Al, roughly 39%, and the rest give Explosive Annie. The
         // pick sets the gender, figure and off-map holding place below.
         string explosive = (Utility.rnd.Next(100) > 60 ? "Explosive Al" : "Explosive Annie");
         bool easyMode = (Utility.Work.Variations.GameNumberValue == 1);
         Location moscow = locations.GetByName("Moscow");
         // Moscow is passed to GetRandomCity to keep the Explosive and its decoys, and Luden
         // later, out of the Soviet capital.
         Location city1 = locations.GetRandomCity(moscow);
         logger.Info("AddExplosive(" + explosive + "): Location 1 is '" + city1.Name + "'");
         SpyItem explObj;
         SpyItem.Gender gend;
         string msp, locName, figName;
         // Each decoy gets its own real name built from the main name. All three units show the
         // main name as public name, so they look the same on the map.
         string spyNameDecoy1 = "" + explosive + "-decoy1";
         string spyName1 = "" + explosive;
         string spyNameDecoy2 = "" + explosive + "-decoy2";
         string spyName2 = "" + explosive;
         string spyName3 = "" + explosive;
         // usedNames stays empty and is only passed for Luden's public name. That name therefore
         // avoids just the names on the map and in the event list.
         List<string> usedNames = new List<string>();
         if (explosive == "Explosive Al")
         {
            gend = SpyItem.Gender.MALE;
            msp = "man05";
            locName = "offmap4";
            figName = "genericmale";
         }
         else
         {
            gend = SpyItem.Gender.FEMALE;
            msp = "woman11";
            locName = "offmap2";
            figName = "genericfemale";
         }
         // The objective is level 3 with a WRECK specialty, which AddObjectiveEvent keeps. explObj
         // is shared by the move and removal events below.
         explObj = AddObjectiveEvent(locations, aEvents, explosive, Utility.Side.SOVIET, msp,
             gend, SpyItem.MissionType.WRECK, 3, aTurn, locName, "Investigate Explosive", explosive + " is active with 2 decoys. Investigate.", SpyItem.IdentificationLevel.FULLY);
         // Explosive spotted in a city...
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         AddSpyEvent(locations, aEvents, aTurn, explosive, spyName3,
            msp, figName,
            gend, Utility.Side.SOVIET, Utility.Side.SOVIET,
            expLevel, SpyItem.MissionType.WRECK, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            city1.Name, "", "" + explosive);
         // Add decoys...
         if (!easyMode)
         {
            // Decoys appear only outside game 1. Each gets its own draw of a city other than
            // Moscow.
            city1 = locations.GetRandomCity(moscow);
            logger.Info("AddExplosive: Location 2 is '" + city1.Name + "'");
            AddSpyEvent(locations, aEvents, aTurn, spyNameDecoy1, spyName1,
               msp, figName, gend, Utility.Side.SOVIET, Utility.Side.SOVIET,
               1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
               city1.Name, "", "" + explosive);
            city1 = locations.GetRandomCity(moscow);
            logger.Info("AddExplosive: Location 3 is '" + city1.Name + "'");
            AddSpyEvent(locations, aEvents, aTurn, spyNameDecoy2, spyName2,
               msp, figName, gend, Utility.Side.SOVIET, Utility.Side.SOVIET,
               1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
               city1.Name, "", "" + explosive);
         }
         // Possibility of explosive event...
         int turnMarker = aTurn + 6;
         // Six turns after the objective appears it moves to a random place, and Luden arrives
         // that same turn. For example, aTurn 5 gives the move and Luden on turn 11 and the
         // removal on turn 18.
         EventItem ev = new EventItem(EventItem.EType.MOVE_OBJECTIVE, Utility.Side.OTHER, false, turnMarker, explosive, "random",
              0, explObj, explosive + " is setting up to kill a top level U.S. official!", explosive);
         aEvents.AddItem(ev);
         // Add investigator from US...
         city1 = locations.GetRandomCity(moscow);
         // Luden's own name is fixed. His public name is random, and his figure is a random male
         // figure other than man05.
         AddSpyEvent(locations, aEvents, turnMarker, "Luden", GetRandomMaleName(locations, usedNames),
            GetRandomMaleFigureName(), "genericmale", SpyItem.Gender.MALE, Utility.Side.US, Utility.Side.US,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
            city1.Name, "Special Agent Luden arrives to help with our Explosive problem.", "" + explosive);
         // Explosive event occurs, unless avoided...
         turnMarker += 7;
         // The removal comes seven turns after the move, thirteen after the objective appeared,
         // and shares explObj with it.
         EventItem ev2 = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, turnMarker, explosive, "",
              0, explObj, "Ahhh!!!! Too late.", "" + explosive);
         aEvents.AddItem(ev2);
      }

      /// <summary>
      /// Builds a defend-the-building story in Helsinki. A NATO objective must be kept from being
      /// wrecked; Soviet saboteurs arrive on the same turn, a Warsaw Pact watcher a turn later
      /// above rule set 1, and US help two turns later. The objective is removed after seven turns.
      /// </summary>
      private void AddHelsinkiPairEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // A roll above 60 picks the ski industry. Both names have wrecking cases in
         // SetObjectiveVulnerabilities.
         string helsinki = (Utility.rnd.Next(100) > 60 ? "Ski Industry" : "Helsinki Railroad");
         // Easy mode is tied to rule set 1 here, unlike the defector and explosive events, which
         // test game number 1.
         bool easyMode = (Utility.Work.Variations.RuleSetValue == 1);
         Location helsinkiLoc = locations.GetByName("Helsinki");
         SpyItem helsinkiObj = null;
         string msp, condCL, obj;
         if (helsinki == "Ski Industry")
         {
            condCL = "Prevent wreckage";
            msp = "objective03";
            obj = "Prevent Communists from destroying Helsinki's ski industry.";
         }
         else
         {
            msp = "objective05";
            condCL = "Prevent Wreckage";
            obj = "Prevent destruction of Helsinki's railroad station.";
         }
         helsinkiObj = AddObjectiveEvent(locations, aEvents, helsinki, Utility.Side.NATO, msp,
             SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, helsinkiLoc.Name, condCL, obj, SpyItem.IdentificationLevel.FULLY);
         // Saboteurs and US help are level 2 from rule set 3. At level 2 with no specialty,
         // AddSpyEvent gives each a random one.
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         // US help is female and fully identified. AddRandomSpyEvent draws her figure and two
         // distinct names.
         AddRandomSpyEvent(locations, "Helsinki", aEvents, Utility.Side.US, expLevel, aTurn + 2, SpyItem.Gender.FEMALE, SpyItem.IdentificationLevel.FULLY,
            "Help has arrived in Helsinki", helsinki);

         AddRandomSpyEvent(locations, "Helsinki", aEvents, Utility.Side.SOVIET, expLevel, aTurn, SpyItem.Gender.MALE, SpyItem.IdentificationLevel.PARTIAL,
             "Saboteurs spotted in Helsinki.", helsinki);

         // At rule set 1 the Warsaw Pact watcher is left out. Both the Helsinki and Sarajevo pairs
         // use the rule set for easy mode, not the game number.
         if (!easyMode)
            AddRandomSpyEvent(locations, "Helsinki", aEvents, Utility.Side.WARSAWPACT, 1, aTurn + 1, null, SpyItem.IdentificationLevel.UNIDENTIFIED,
                  "", helsinki);

         // The removal comes seven turns after the objective, so the threat lasts past the
         // arrivals at +1 and +2.
         int nextTurn = aTurn + 7;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.NATO, false, nextTurn, helsinki, "",
              0, helsinkiObj, "The threat to the Helsinki building is over!", helsinki);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds the Washington monument story around a US objective. Two Warsaw Pact sisters arrive
      /// on the next turn and female US help the turn after, plus a neutral watcher above rule set
      /// 1; the objective is removed seven turns on.
      /// </summary>
      private void AddHaterPairEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // A roll above 60 picks the Lincoln Monument. The two branches differ only in figure and
         // objective text.
         string hater = (Utility.rnd.Next(100) > 60 ? "Lincoln Monument" : "Washington Monument");
         bool easyMode = (Utility.Work.Variations.RuleSetValue == 1);
         Location washington = locations.GetByName("Washington");
         SpyItem haterObj = null;
         string msp, condCL, obj;
         if (hater == "Washington Monument")
         {
            condCL = "Prevent Wreckage";
            msp = "objective04";
            obj = "Prevent Communists from destroying the " + hater + ".";
         }
         else
         {
            msp = "objective05";
            condCL = "Prevent Wreckage";
            obj = "Prevent destruction of the " + hater + ".";
         }
         haterObj = AddObjectiveEvent(locations, aEvents, hater, Utility.Side.US, msp,
             SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, washington.Name, condCL, obj, SpyItem.IdentificationLevel.FULLY);
         // Uni is level 2, or 3 from rule set 4, and keeps her WRECK specialty. Dua is always
         // level 2 and keeps ASSASSINATE.
         int expLevel = Utility.Work.Variations.RuleSetValue >= 4 ? 3 : 2;
         string spyName1 = GetRandomFemaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         // Both sisters take their identification as given, PARTIAL and UNIDENTIFIED, without
         // VariationIdent, so the hide variations do not change them.
         AddSpyEvent(locations, aEvents, aTurn + 1, "Manhater Uni", spyName1,
             "woman06", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.WARSAWPACT, Utility.Side.WARSAWPACT,
             expLevel, SpyItem.MissionType.WRECK, SpyItem.IdentificationLevel.PARTIAL,
             "Washington", "Uh oh. The Man-Hater sisters have arrived in Washington.", "" + hater);
         // Final worry...
         spyName1 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName1);
         // Dua's public name is drawn after the used list has grown, so it differs from Uni's.
         AddSpyEvent(locations, aEvents, aTurn + 1, "Manhater Dua", GetRandomFemaleName(locations, usedNames),
            "woman06", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.WARSAWPACT, Utility.Side.WARSAWPACT,
            2, SpyItem.MissionType.ASSASSINATE, SpyItem.IdentificationLevel.UNIDENTIFIED, "Washington", "", "" + hater);
         // Add teams...
         AddRandomSpyEvent(locations, "Washington", aEvents, Utility.Side.US, 2, aTurn + 2, SpyItem.Gender.FEMALE, SpyItem.IdentificationLevel.FULLY,
            "Help has arrived in Washington", hater);
         // The neutral watcher may be either gender, because AddRandomSpyEvent draws one when null
         // is passed.
         if (!easyMode)
            AddRandomSpyEvent(locations, "Washington", aEvents, Utility.Side.OTHER, 1, aTurn + 1, null, SpyItem.IdentificationLevel.UNIDENTIFIED,
                  "", hater);
         int nextTurn = aTurn + 7;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.US, false, nextTurn, hater, "",
              0, haterObj, "The threat to the national heritage is over!", hater);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds an attack story in Sarajevo. The Warsaw Pact building is the one to wreck; a male
      /// guard arrives on the next turn, and outside rule set 1 an unidentified second Warsaw Pact
      /// spy comes the turn after. The objective is removed after seven turns.
      /// </summary>
      private void AddSarajevoPairEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // A roll above 60 picks City Hall. Both building names have wrecking cases in
         // SetObjectiveVulnerabilities.
         string saraj = (Utility.rnd.Next(100) > 60 ? "City Hall" : "Power Plant");
         bool easyMode = (Utility.Work.Variations.RuleSetValue == 1);
         Location sarajevo = locations.GetByName("Sarajevo");
         SpyItem sarajObj = null;
         string msp, condCL, obj;
         if (saraj == "City Hall")
         {
            condCL = "Wreck City Hall";
            msp = "objective06";
            obj = "Destroy Communist HQ in the Sarajevo City Hall.";
         }
         else
         {
            msp = "objective04";
            condCL = "Wreck Power Plant";
            obj = "Distract Warsaw Pact by wrecking the Sarajevo Power Plant.";
         }
         sarajObj = AddObjectiveEvent(locations, aEvents, saraj, Utility.Side.WARSAWPACT, msp,
             SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, sarajevo.Name, condCL, obj, SpyItem.IdentificationLevel.FULLY);
         // Sarajevo spotted...
         AddRandomSpyEvent(locations, "Sarajevo", aEvents, Utility.Side.WARSAWPACT, 1, aTurn + 1, SpyItem.Gender.MALE, SpyItem.IdentificationLevel.PARTIAL,
            "Sarajevo building guard has been increased.", saraj);
         // Other team...
         if (!easyMode)
            AddRandomSpyEvent(locations, "Sarajevo", aEvents, Utility.Side.WARSAWPACT, 1, aTurn + 2, null, SpyItem.IdentificationLevel.UNIDENTIFIED,
                  "", saraj);
         int nextTurn = aTurn + 7;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.WARSAWPACT, false, nextTurn, saraj, "",
              0, sarajObj, "The Sarajevo building opportunity has passed.", saraj);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds the Zurich bank story. A Soviet objective is to be wrecked, Soviet and Warsaw Pact
      /// guards arrive on the same turn, and US help comes a turn later. Game numbers above 4 add
      /// an extra Soviet team, and the objective is removed seven turns on.
      /// </summary>
      private void AddMoneyMasterEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // Money Masters adds nothing at rule set 2 or lower, although its turn slot has already
         // been spent.
         if (Utility.Work.Variations.RuleSetValue <= 2)
            return;
         string bankName = "Money Masters";
         // The objective's identification is passed as PARTIAL without VariationIdent.
         SpyItem bankObj = AddObjectiveEvent(locations, aEvents, bankName, Utility.Side.SOVIET, "objective07",
             SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Zurich", "Wreck Money Masters", "Destroy Zurich Money Masters to reduce Communist replacements.", SpyItem.IdentificationLevel.PARTIAL);
         // Breda is level 2 from rule set 4, which gives her a random specialty. Brock stays at
         // level 1.
         int expLevel = Utility.Work.Variations.RuleSetValue >= 4 ? 2 : 1;
         AddSpyEvent(locations, aEvents, aTurn, "Breda", GetRandomFemaleName(locations, null),
            "woman12", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.SOVIET, Utility.Side.SOVIET,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Zurich", "Communist agents are protecting them.", bankName);

         AddSpyEvent(locations, aEvents, aTurn, "Brock", GetRandomMaleName(locations, null),
            "man02", "genericmale", SpyItem.Gender.MALE, Utility.Side.WARSAWPACT, Utility.Side.WARSAWPACT,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
            "Zurich", "", bankName);

         // Additional team...
         if (Utility.Work.Variations.GameNumberValue > 4)
            AddRandomSpyEvent(locations, "Zurich", aEvents, Utility.Side.SOVIET, 1, aTurn + 2, null, SpyItem.IdentificationLevel.UNIDENTIFIED,
               "", bankName);

         // US help arrives a turn after the guards, fully identified unless a variation changes
         // it. The extra Soviet team above appears only for game numbers above 4.
         AddRandomSpyEvent(locations, "Zurich", aEvents, Utility.Side.US, 1, aTurn + 1, null, SpyItem.IdentificationLevel.FULLY,
            "A US Agent has arrived in Zurich to help.", bankName);

         int nextTurn = aTurn + 7;
         // The removal names the objective by the literal "Money Masters", which equals bankName.
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.SOVIET, false, nextTurn, "Money Masters",
              "", 0, bankObj, bankName + " have fled.", bankName);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the Stockholm negotiation. A NATO objective must be kept from being seduced, and it
      /// is surrounded by Soviet seducers and allied escorts. Game 1 and rule set 1 each trim the
      /// cast, and the objective is removed seven turns on.
      /// </summary>
      private void AddDiplomatEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // easyMode, meaning game 1, drops Rosa and the neutral and makes James a US spy. easier,
         // meaning rule set 1, drops only the neutral.
         bool easyMode = (Utility.Work.Variations.GameNumberValue == 1);
         bool easier = (Utility.Work.Variations.RuleSetValue == 1);
         string diplomat = "Diplomat";
         SpyItem diplObj = AddObjectiveEvent(locations, aEvents, diplomat, Utility.Side.NATO, "objective01",
              SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Stockholm", "Avoid Seduce", "The Communists are trying to seduce our Ally in Stockholm.", SpyItem.IdentificationLevel.PARTIAL);
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         // At level 2 Maya keeps SEDUCE. At level 1 the ASSASSINATE chosen here is dropped to NONE
         // by AddSpyEvent, so below rule set 3 she has no specialty.
         SpyItem.MissionType ms = expLevel >= 2 ? SpyItem.MissionType.SEDUCE : SpyItem.MissionType.ASSASSINATE;
         string spyName1 = GetRandomFemaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         AddSpyEvent(locations, aEvents, aTurn, "Maya", spyName1,
            "woman01", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.SOVIET, Utility.Side.SOVIET,
            expLevel, ms, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Stockholm", "At least 1 Communist lovely has been spotted.", diplomat);
         if (!easyMode)
         {
            spyName1 = GetRandomFemaleName(locations, usedNames);
            usedNames.Add(spyName1);
            // Rosa is placed on the Soviet side with NATO as her original side.
            AddSpyEvent(locations, aEvents, aTurn, "Rosa", spyName1,
               "woman10", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.SOVIET, Utility.Side.NATO,
               1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
               "Stockholm", "", diplomat);
            if (!easier)
            {
               spyName1 = GetRandomFemaleName(locations, usedNames);
               usedNames.Add(spyName1);
               string spyName2 = GetRandomFemaleName(locations, usedNames);
               usedNames.Add(spyName2);
               // The neutral takes two fresh names, and both go into usedNames, so James's name
               // below avoids them.
               AddSpyEvent(locations, aEvents, aTurn, spyName1, spyName2,
                  SpyItem.GetGenericPublicFigureName(SpyItem.Gender.FEMALE), "genericfemale", SpyItem.Gender.FEMALE, Side.OTHER, Side.OTHER,
                  1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
                  "Stockholm", "", diplomat);
            }
         }
         spyName1 = GetRandomMaleName(locations, usedNames);
         usedNames.Add(spyName1);
         // James is US in game 1 and NATO otherwise, at the same level as Maya.
         AddSpyEvent(locations, aEvents, aTurn, "James", spyName1,
            "man03", "genericmale", SpyItem.Gender.MALE, (easyMode ? Utility.Side.US : Utility.Side.NATO), (easyMode ? Utility.Side.US : Utility.Side.NATO),
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "Stockholm", "", diplomat);
         // Diplomat Event to remove objective...
         int nextTurn = aTurn + 7;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.NATO, false, nextTurn, diplomat, "",
              0, diplObj, diplomat + " has finished negotiations.", diplomat);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the Paris story: a Warsaw Pact mastermind who can be killed, kidnapped or seduced,
      /// and an opposing cast that grows with the game number and rule set. She moves after seven
      /// turns and is removed seven turns after that.
      /// </summary>
      private void AddMastermindEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         bool easyMode = (Utility.Work.Variations.GameNumberValue == 1);
         bool easierMode = (Utility.Work.Variations.RuleSetValue == 1);
         string mastermind = "Mastermind";
         SpyItem mastermindObj = AddObjectiveEvent(locations, aEvents, mastermind, Utility.Side.WARSAWPACT, "objective01",
             SpyItem.Gender.FEMALE, SpyItem.MissionType.NONE, 1, aTurn, "Paris", "Kill, Seduce, or Kidnap", "Mastermind is hatching her latest evil plot in Paris. Stop her.", SpyItem.IdentificationLevel.PARTIAL);
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         string spyName1 = GetRandomMaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         // Natasha's public name is drawn now, before the mode checks. It stays reserved in
         // usedNames even in game 1, where she is not placed.
         string spyName2 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName2);
         AddSpyEvent(locations, aEvents, aTurn, "Boris", spyName1,
            "man01", "genericmale", SpyItem.Gender.MALE, Utility.Side.SOVIET, Utility.Side.SOVIET,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Paris", "Democratic and Communist spy teams are already on site.", mastermind);
         if (!easyMode)
         {
            AddSpyEvent(locations, aEvents, aTurn, "Natasha", spyName2,
               "woman01", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.WARSAWPACT, Utility.Side.WARSAWPACT,
               1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
               "Paris", "", mastermind);
            // The third team is left out at rule set 1.
            if (!easierMode)
            {
               string spyName4, spyName5;
               // GetRandomNamePair adds both of the neutral's names to usedNames, so Jane and
               // Nanette below avoid them.
               RandomGame.GetRandomNamePair(locations, SpyItem.Gender.FEMALE, usedNames, out spyName4, out spyName5);
               AddSpyEvent(locations, aEvents, aTurn, spyName4, spyName5,
                  "woman12", "genericfemale", SpyItem.Gender.FEMALE, Side.OTHER, Side.OTHER,
                  1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
                  "Paris", "", mastermind);
            }
         }
         // Jane, the US spy, is placed in every mode. She is fully identified and has a random
         // female figure.
         spyName2 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName2);
         AddSpyEvent(locations, aEvents, aTurn, "Jane", spyName2,
            GetRandomFemaleFigureName(), "genericfemale", SpyItem.Gender.FEMALE, Side.US, Side.US,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
            "Paris", "", mastermind);
         spyName2 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName2);
         // Nanette is US in game 1 but keeps NATO as her original side.
         AddSpyEvent(locations, aEvents, aTurn, "Nanette", spyName2,
            "woman02", "genericfemale", SpyItem.Gender.FEMALE, (easyMode ? Utility.Side.US : Utility.Side.NATO), Utility.Side.NATO,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "Paris", "", mastermind);
         // Mastermind Events...
         int nextTurn = aTurn + 7;
         // Mastermind relocates seven turns after appearing and is removed seven turns after that,
         // so aTurn 5 gives a move on 12 and removal on 19.
         EventItem ev = new EventItem(EventItem.EType.MOVE_OBJECTIVE, Utility.Side.WARSAWPACT, false, nextTurn, "Mastermind", "random",
               0, mastermindObj, mastermind + " has changed location.", mastermind);
         aEvents.AddItem(ev);
         EventItem ev2 = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.WARSAWPACT, false, (nextTurn + 7), "Mastermind", "",
              0, mastermindObj, mastermind + " has disappeared.", mastermind);
         aEvents.AddItem(ev2);
      }

      /// <summary>
      /// Builds the Dublin visit. A NATO objective open to assassination and kidnapping comes with
      /// a NATO bodyguard, two neutral gunmen arrive a turn later, and the objective is removed
      /// nine turns on.
      /// </summary>
      private void AddMargaretThatcherEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string mthatcher = "PM Thatcher";
         // Create objective event...
         SpyItem thatcherObj = AddObjectiveEvent(locations, aEvents, mthatcher, Utility.Side.NATO, "objective02", SpyItem.Gender.FEMALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Dublin", "Avoid Kill or Kidnap", "Prime Minister Thatcher is visiting Dublin, expecting hostility.", VariationIdent(SpyItem.IdentificationLevel.FULLY));
         // Thatcher body guards...
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         // Bernard is level 2 from rule set 3 and then gets a random specialty. His public figure
         // is man04, the same as his real figure, not a generic one.
         AddSpyEvent(locations, aEvents, aTurn, "Bernard", GetRandomMaleName(locations, null),
            "man04", "man04", SpyItem.Gender.MALE, Side.NATO, Side.NATO,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "Dublin", "Thatcher's bodyguard is accompanying her.", mthatcher);
         // Irish1 and Irish2 arrive a turn after the objective and use their own fixed names as
         // public names, so the name pickers exclude them afterwards.
         AddSpyEvent(locations, aEvents, aTurn + 1, "Irish1", "Irish1",
            "man05", "man05", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Dublin", "Irish terrorists in Dublin are trying to kill the PM!", mthatcher);
         AddSpyEvent(locations, aEvents, aTurn + 1, "Irish2", "Irish2",
            "man05", "man05", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Dublin", "", mthatcher);
         // Thatcher event to remove objective...
         int nextTurn = aTurn + 9;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.NATO, false, nextTurn, mthatcher, "",
              0, thatcherObj, "The PM has finished her peace visit.", mthatcher);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the Warsaw uprising. A Warsaw Pact commissar is to be killed; his bodyguard and
      /// three neutral partisans with fixed names all arrive on the same turn, and the objective is
      /// removed nine turns on.
      /// </summary>
      private void AddCommissarEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string comm = "Commissar";
         // Create objective event...
         SpyItem commObj = AddObjectiveEvent(locations, aEvents, comm, Utility.Side.WARSAWPACT, "objective03", SpyItem.Gender.MALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Warsaw", "Kill", "A Commissar in Warsaw has provoked a violent protest. Assist the uprising.", VariationIdent(SpyItem.IdentificationLevel.PARTIAL));
         // The bodyguard is level 2 only from rule set 4.
         int expLevel = Utility.Work.Variations.RuleSetValue >= 4 ? 2 : 1;
         AddSpyEvent(locations, aEvents, aTurn, "Miraki", GetRandomFemaleName(locations, null),
            "woman04", "genericfemale", SpyItem.Gender.FEMALE, Side.WARSAWPACT, Side.WARSAWPACT,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Warsaw", "Commissar's bodyguard is accompanying him.", comm);
         AddSpyEvent(locations, aEvents, aTurn, "Polish1", "Polish1",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Warsaw", "", comm);
         AddSpyEvent(locations, aEvents, aTurn, "Polish2", "Polish2",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Warsaw", "", comm);
         AddSpyEvent(locations, aEvents, aTurn, "Polish3", "Polish3",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Warsaw", "", comm);
         // Commissar event to remove objective...
         int nextTurn = aTurn + 9;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.WARSAWPACT, false, nextTurn, comm, "",
              0, commObj, "The Commissar has fled.", comm);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the Oslo threat. A neutral objective is to be killed, four neutral henchmen with
      /// fixed names arrive on the same turn, and a Soviet helper comes two turns later. The
      /// objective is removed after eight turns with a message of failure.
      /// </summary>
      private void AddMadScientistEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string scien = "Mad Scientist";
         // Create objective event...
         SpyItem scienObj = AddObjectiveEvent(locations, aEvents, scien, Side.OTHER, "objective05", SpyItem.Gender.MALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Oslo", "Kill", "A mad scientist is threatening to destroy the world. Kill him.", VariationIdent(SpyItem.IdentificationLevel.PARTIAL));
         AddSpyEvent(locations, aEvents, aTurn, "Henchman1", "Henchman1",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Oslo", "", scien);
         AddSpyEvent(locations, aEvents, aTurn, "Henchman2", "Henchman2",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Oslo", "", scien);
         AddSpyEvent(locations, aEvents, aTurn, "Henchman3", "Henchman3",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Oslo", "", scien);
         AddSpyEvent(locations, aEvents, aTurn, "Henchman4", "Henchman4",
            "man05", "genericmale", SpyItem.Gender.MALE, Side.OTHER, Side.OTHER,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Oslo", "", scien);
         // Dika arrives two turns after the henchmen, and her message says the Soviets are
         // helping.
         AddSpyEvent(locations, aEvents, aTurn + 2, "Dika", GetRandomFemaleName(locations, null),
             "woman01", "genericfemale", SpyItem.Gender.FEMALE, Side.SOVIET, Side.SOVIET,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
             "Oslo", "The Soviets have sent an agent to Oslo to help us.", scien);
         int nextTurn = aTurn + 8;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, nextTurn, scien, "",
              0, scienObj, "Oslo has been destroyed by the mad scientist.", scien);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// About 39% of rolls give the tax protest. The war protest adds a Soviet agitator; the tax
      /// protest adds no spy.
      /// </summary>
      private void AddProtestEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string protest = (Utility.rnd.Next(100) > 60 ? "Tax Protest" : "War Protest");
         if (protest == "War Protest")
         {
            // Create objective event...
            SpyItem protObj = AddObjectiveEvent(locations, aEvents, protest, Utility.Side.SOVIET, "objective05",
                SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Washington", "Investigate",
                "Washington war protests may be Communist-inspired. Investigate.", VariationIdent(SpyItem.IdentificationLevel.FULLY));
            // The agitator arrives a turn after the objective, at level 2 from rule set 3.
            int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
            AddSpyEvent(locations, aEvents, aTurn + 1, "Agitator", GetRandomMaleName(locations, null),
               "man08", "genericmale", SpyItem.Gender.MALE, Side.SOVIET, Side.SOVIET,
               expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
               "Washington", "A Soviet spy has been spotted at the Washington protest!", protest);
            // Both protest objectives are removed eight turns after they appear.
            int nextTurn = aTurn + 8;
            EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.SOVIET, false, nextTurn, protest, "",
                 0, protObj, "The Washington war protest has created Soviet sympathizers.", protest);
            aEvents.AddItem(ev);
         }
         else	// Taxprotest
         {
            // Create objective event...
            SpyItem protObj = AddObjectiveEvent(locations, aEvents, protest, Utility.Side.OTHER, "objective06",
                SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Washington", "Investigate",
                "Tax protests in Washington threaten our funding. Investigate.", VariationIdent(SpyItem.IdentificationLevel.PARTIAL));
            // Event to remove objective...
            int nextTurn = aTurn + 8;
            // The tax protest objective belongs to Side.OTHER. Its removal message speaks of a
            // lost spy, but this method removes no spy.
            EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, nextTurn, protest, "",
                 0, protObj, "The protest got our funding cut. A spy has to be laid off.", protest);
            aEvents.AddItem(ev);
         }
      }

      /// <summary>
      /// Builds the budget meeting story from rule set 4 only. A Warsaw Pact objective at the
      /// location key "oppositioncity" is to be wrecked, one unidentified spy arrives a turn later,
      /// and the objective is removed after eight turns.
      /// </summary>
      private void AddOppositionEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string oppo = "Budget Opposition Meeting";
         // Opposition, OPEC and reactor events need rule set 4 or higher. At lower rule sets they
         // return without adding anything.
         if (Utility.Work.Variations.RuleSetValue < 4)
            return;
         SpyItem oppoObj = AddObjectiveEvent(locations, aEvents, oppo, Utility.Side.WARSAWPACT, "objective07", SpyItem.Gender.MALE,
             SpyItem.MissionType.NONE, 1, aTurn, "oppositioncity", "Wreck", "Influence (Wreck) the opposition meeting for our budget", VariationIdent(SpyItem.IdentificationLevel.FULLY));
         // Ressiv is placed on the Warsaw Pact side with NATO as his original side.
         AddSpyEvent(locations, aEvents, aTurn + 1, "Ressiv", GetRandomMaleName(locations, null),
            "man08", "genericmale", SpyItem.Gender.MALE, Side.WARSAWPACT, Side.NATO,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
            "oppositioncity", "An enemy spy is covering the opposition meeting!", oppo);
         int nextTurn = aTurn + 8;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.WARSAWPACT, false, nextTurn, oppo, "",
              0, oppoObj, "Our budget was cut. I have to lay off somebody.", oppo);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the OPEC story from rule set 4 only. It adds a neutral objective at "opeccity", its
      /// removal eight turns later, and a Soviet spy arriving one turn after the objective. The
      /// removal event is added to the list before the spy's arrival.
      /// </summary>
      private void AddOpecEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string opec = "OPEC Expansion";
         if (Utility.Work.Variations.RuleSetValue < 4)
            return;
         SpyItem opecObj = AddObjectiveEvent(locations, aEvents, opec, Utility.Side.OTHER, "objective08", SpyItem.Gender.MALE,
             SpyItem.MissionType.NONE, 1, aTurn, "opeccity", "Wreck", "Wreck (damage wrecks) OPEC's expansion", VariationIdent(SpyItem.IdentificationLevel.FULLY));
         int nextTurn = aTurn + 8;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, nextTurn, opec, "",
              0, opecObj, "Now everybody gets to pay more for OPEC gas.", opec);
         aEvents.AddItem(ev);
         AddSpyEvent(locations, aEvents, aTurn + 1, "Gasnov", GetRandomMaleName(locations, null),
            "man06", "genericmale", SpyItem.Gender.MALE, Side.SOVIET, Side.SOVIET,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "opeccity", "The Soviets have sent a spy to destroy OPEC's expansion.", opec);
      }

      /// <summary>
      /// Builds the reactor story from rule set 4 only. A NATO objective must be protected; a
      /// level-3 US defender arrives on the same turn, and Soviet and Warsaw Pact saboteurs at +1
      /// and +2. The objective is removed after eight turns.
      /// </summary>
      private void AddReactorEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string reactor = "Delicate Reactor";
         if (Utility.Work.Variations.RuleSetValue < 4)
            return;
         SpyItem reactorObj = AddObjectiveEvent(locations, aEvents, reactor, Utility.Side.NATO, "objective04",
             SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "reactorcity", "Prevent wreckage", "Prevent wreck of delicate prototype reactor", VariationIdent(SpyItem.IdentificationLevel.FULLY));
         int nextTurn = aTurn + 8;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.NATO, false, nextTurn, reactor, "",
              0, reactorObj, "The new reactor is safely online.", reactor);
         aEvents.AddItem(ev);
         // used starts empty and every name drawn goes into it, so the five names below are all
         // distinct unless the pickers run out.
         List<string> used = new List<string>();
         string spyName1 = GetRandomFemaleName(locations, null);
         used.Add(spyName1);
         string spyName2 = GetRandomFemaleName(locations, used);
         used.Add(spyName2);
         AddSpyEvent(locations, aEvents, aTurn + 1, spyName1, spyName2,
            GetRandomFemaleFigureName(), "genericfemale", SpyItem.Gender.FEMALE, Side.SOVIET, Side.SOVIET,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
            "reactorcity", "A Soviet agent is trying to destroy the reactor!", reactor);
         spyName1 = GetRandomMaleName(locations, used);
         used.Add(spyName1);
         spyName2 = GetRandomMaleName(locations, used);
         used.Add(spyName2);
         AddSpyEvent(locations, aEvents, aTurn + 2, spyName1, spyName2,
            GetRandomMaleFigureName(), "genericmale", SpyItem.Gender.MALE, Side.WARSAWPACT, Side.WARSAWPACT,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "reactorcity", "Warsaw Pact is also trying to destroy the reactor!", reactor);
         spyName1 = GetRandomMaleName(locations, used);
         used.Add(spyName1);
         // Dr Farso starts as a US spy with original side OTHER, at level 3 with a wrecking
         // specialty.
         AddSpyEvent(locations, aEvents, aTurn, "Dr Farso", spyName1,
            "man06", "genericmale", SpyItem.Gender.MALE, Side.US, Side.OTHER,
            3, SpyItem.MissionType.WRECK, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "reactorcity", "The US has sent Dr. Farso to keep the reactor going.", reactor);
      }
      /// <summary>
      /// Builds the Madrid Cuban story. The neutral objective's condition depends on the rule set,
      /// a Soviet spy arrives a turn later, and the objective is removed eight turns on.
      /// </summary>
      private void AddCubanEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string cuban = "The Cuban";
         SpyItem cubanObj;
         // Create objective event...
         if (Utility.Work.Variations.RuleSetValue < 2)
            cubanObj = AddObjectiveEvent(locations, aEvents, cuban, Utility.Side.OTHER, "objective02",
               SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Madrid", "Kill", "Stop Soviet plot to bring missiles into Cuba by assassinating The Cuban",
               VariationIdent(SpyItem.IdentificationLevel.FULLY));
         else
            cubanObj = AddObjectiveEvent(locations, aEvents, cuban, Utility.Side.OTHER, "objective02",
               SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Madrid", "Kidnap or Seduce", "Stop Soviet plot to bring missiles into Cuba by bringing in The Cuban",
               VariationIdent(SpyItem.IdentificationLevel.FULLY));
         // spotting report...
         AddSpyEvent(locations, aEvents, aTurn + 1, "Mostov", GetRandomMaleName(locations, null),
            "man08", "genericmale", SpyItem.Gender.MALE, Utility.Side.SOVIET, Utility.Side.SOVIET,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Madrid", "A soviet spy is after The Cuban!", cuban);
         // and objective will be removed soon...
         int nextTurn = aTurn + 8;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, nextTurn, cuban, "",
              0, cubanObj, "Soviet missiles are loaded on ships. We'll have to stop them another way!", cuban);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Same shape as the Cuban story and also in Madrid. A neutral objective is to be kidnapped
      /// or seduced, a Soviet spy arrives a turn later at level 2 from rule set 3, and the
      /// objective is removed after eight turns.
      /// </summary>
      private void AddUnixEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string unixx = "UNIX OS Inventor";
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         // Create objective event...
         SpyItem unixObj = AddObjectiveEvent(locations, aEvents, unixx, Utility.Side.OTHER, "objective03", SpyItem.Gender.MALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Madrid", "Kidnap or Seduce", "UNIX could revolutionize computers. Bring in the vacationing developers.", VariationIdent(SpyItem.IdentificationLevel.FULLY));
         // spotting report...
         AddSpyEvent(locations, aEvents, aTurn + 1, "Selenka", GetRandomFemaleName(locations, null),
            "woman01", "genericfemale", SpyItem.Gender.FEMALE, Utility.Side.SOVIET, Utility.Side.SOVIET,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Madrid", "A soviet spy is after UNIX!", unixx);
         // and objective will be removed soon...
         int nextTurn = aTurn + 8;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, nextTurn, unixx, "",
              0, unixObj, "So much for keeping UNIX a secret. It's public knowledge now.", unixx);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Builds the first London visit. A US objective to protect comes with a bodyguard with a
      /// fixed name on the same turn, two Soviet spies arrive a turn later, and the objective is
      /// removed nine turns on.
      /// </summary>
      private void AddPresidentEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string mkennedy = "Pres Kennedy";
         // Create objective event...
         SpyItem kennedyObj = AddObjectiveEvent(locations, aEvents, mkennedy, Utility.Side.US, "objective02",
              SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "London", "Avoid Kill or Kidnap", "The President is visiting London and needs your protection.",
              VariationIdent(SpyItem.IdentificationLevel.FULLY));
         // Stone -- body guard
         AddSpyEvent(locations, aEvents, aTurn, "Stone", "Stone", "man08",
             "genericmale", SpyItem.Gender.MALE, Side.US, Side.US,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
             "London", "The President's bodyguard has arrived with him.", mkennedy);
         // Georgi -- Soviet assassin
         AddSpyEvent(locations, aEvents, aTurn + 1, "Georgi", GetRandomMaleName(locations, null),
             "man03", "genericmale", SpyItem.Gender.MALE, Side.SOVIET, Side.SOVIET,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
             "London", "Soviet spy spotted in London!", mkennedy);
         // Irina -- Soviet lover
         AddSpyEvent(locations, aEvents, aTurn + 1, "Irina", GetRandomFemaleName(locations, null),
             "woman04", "genericfemale", SpyItem.Gender.FEMALE, Side.SOVIET, Side.SOVIET,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
             "London", "A second spy is after the President!", mkennedy);
         // Objective removed...
         int nextTurn = aTurn + 9;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.US, false, nextTurn, mkennedy, "",
              0, kennedyObj, "The President has finished his strategic meetings.", mkennedy);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds the second London visit, with a stronger bodyguard, a Soviet spy whose original
      /// side is NATO and an unidentified Warsaw Pact spy. The objective is removed nine turns on.
      /// </summary>
      private void AddPresidentREvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string mreagan = "Pres Reagan";
         // Create objective event...
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         // From rule set 4 the bodyguard is one level above the threat: 3 against 2. Below that he
         // matches expLevel.
         int guardLevel = Utility.Work.Variations.RuleSetValue >= 4 ? expLevel + 1 : expLevel;
         // Worked levels: rule set 2 gives the guard and the threat level 1 each, and rule set 3
         // gives 2 and 2. A guard at level 2 or more is passed NONE, so AddSpyEvent gives him a
         // random specialty.
         SpyItem reaganObj = AddObjectiveEvent(locations, aEvents, mreagan, Utility.Side.US, "objective03",
              SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "London", "Avoid Kill or Kidnap", "The President is visiting London and needs your protection.", VariationIdent(SpyItem.IdentificationLevel.FULLY));
         // Steele -- body guard
         AddSpyEvent(locations, aEvents, aTurn, "Steele", "Steele",
            "man06", "genericmale", SpyItem.Gender.MALE, Side.US, Side.US,
             guardLevel, guardLevel >= 2 ? SpyItem.MissionType.NONE : SpyItem.MissionType.ASSASSINATE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
             "London", "The President's bodyguard has arrived with him.", mreagan);
         // Rondo -- Soviet assassin
         AddSpyEvent(locations, aEvents, aTurn + 1, "Rondo", GetRandomMaleName(locations, null),
            "man06", "genericmale", SpyItem.Gender.MALE, Side.SOVIET, Side.NATO,
             expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
             "London", "Soviet spy spotted in London!", mreagan);
         // Kurdu -- Warsaw Pact lover
         AddSpyEvent(locations, aEvents, aTurn + 1, "Kurdu", GetRandomMaleName(locations, null),
            "man04", "genericmale", SpyItem.Gender.MALE, Side.WARSAWPACT, Side.WARSAWPACT,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
             "London", "", mreagan);
         // Objective removed...
         int nextTurn = aTurn + 9;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.US, false, nextTurn, mreagan, "",
              0, reaganObj, "The President has finished his strategic meetings.", mreagan);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds the Bucharest story. A female Soviet objective is to be seduced, a Soviet bodyguard
      /// arrives on the same turn, and the objective is removed nine turns on. Its identification
      /// is PARTIAL without VariationIdent.
      /// </summary>
      private void AddRetiredSpyEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string retsp = "Retired Spy";
         // Create objective event...
         SpyItem retObj = AddObjectiveEvent(locations, aEvents, retsp, Side.SOVIET, "objective03", SpyItem.Gender.FEMALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Bucharest", "Seduce", "Seducing a retired Soviet spy in Bucharest could give us valuable intel.",
             SpyItem.IdentificationLevel.PARTIAL);
         AddSpyEvent(locations, aEvents, aTurn, "Marska", GetRandomFemaleName(locations, null),
            "woman09", "genericfemale", SpyItem.Gender.FEMALE, Side.SOVIET, Side.SOVIET,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Bucharest", "The retired spy has a bodyguard.", retsp);
         // Objective removed...
         int nextTurn = aTurn + 9;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Side.SOVIET, false, nextTurn, retsp, "",
              0, retObj, "Our retired spy has vanished.", retsp);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Adds an investigation-only objective in Athens with no spies and removes it seven turns
      /// later.
      /// </summary>
      private void AddGreekActressEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string greekAct = "Greek Actress";
         // Create objective event...
         SpyItem greekObj = AddObjectiveEvent(locations, aEvents, greekAct, Side.OTHER, "objective04", SpyItem.Gender.FEMALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Athens", "Investigate", "A Greek Actress is suspected of being a KGB Collaborator. Please investigate.", SpyItem.IdentificationLevel.PARTIAL);
         // Objective removed...
         int nextTurn = aTurn + 7;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Side.OTHER, false, nextTurn, greekAct, "",
              0, greekObj, "Our actress has vanished.", greekAct);
         aEvents.AddItem(ev);
      }

      /// <summary>
      /// Adds an investigation-only objective in Iceland with no spies and removes it seven turns
      /// later.
      /// </summary>
      private void AddVolcanoEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string volc = "Dormant Volcano";
         // Create objective event...
         SpyItem volcObj = AddObjectiveEvent(locations, aEvents, volc, Side.OTHER, "objective07", SpyItem.Gender.FEMALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Iceland", "Investigate", "There is a suspiciously-dormant volcano in Iceland. Please investigate.", SpyItem.IdentificationLevel.PARTIAL);
         // Objective removed...
         int nextTurn = aTurn + 7;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Side.OTHER, false, nextTurn, volc, "",
              0, volcObj, "The volcano has quieted.", volc);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds the Rome tour. A US objective to protect has a NATO bodyguard and one or two enemy
      /// spies; it moves to a random place at +7 and is removed at +12.
      /// </summary>
      private void AddPopeEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string pope = "The Pope";
         // Create objective event...
         SpyItem popeObj = AddObjectiveEvent(locations, aEvents, pope, Side.US, "objective01",
              SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, aTurn, "Rome", "Avoid Kill or Kidnap",
              "The Pope is touring Rome and needs your protection.", SpyItem.IdentificationLevel.FULLY);
         // Bodyguard...
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         string spyName1 = GetRandomMaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         AddSpyEvent(locations, aEvents, aTurn, "Alfred", spyName1,
            "man01", "genericmale", SpyItem.Gender.MALE, Side.NATO, Side.NATO,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "Rome", "The Pope's bodyguard has arrived with him.", pope);
         // Enemy spy 1
         string otherSideText = "Warsaw Pact";
         Side otherSide = Side.WARSAWPACT;
         // At rule set 1 the enemy is Soviet instead of Warsaw Pact, and both the side and the
         // message text follow.
         if (Utility.Work.Variations.RuleSetValue == 1)
         {
            otherSideText = "Soviet";
            otherSide = Side.SOVIET;
         }
         spyName1 = GetRandomMaleName(locations, usedNames);
         usedNames.Add(spyName1);
         AddSpyEvent(locations, aEvents, aTurn + 1, "Leonid", spyName1,
            "man01", "genericmale", SpyItem.Gender.MALE, otherSide, otherSide,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Rome", otherSideText + " spy spotted in Rome!", pope);
         // Enemy Spy 2 for more experienced games...
         if (Utility.Work.Variations.RuleSetValue > 1 || Utility.rnd.Next(100) > 50)
         {
            // Braash comes at rule set 2 and up. At rule set 1 only rolls of 51-99, 49 out of 100,
            // bring him.
            spyName1 = GetRandomMaleName(locations, usedNames);
            usedNames.Add(spyName1);
            AddSpyEvent(locations, aEvents, aTurn + 2, "Braash", spyName1,
               "man02", "genericmale", SpyItem.Gender.MALE, otherSide, otherSide,
               expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
               "Rome", "Second " + otherSideText + " spy spotted in Rome!", pope);
         }
         // The Pope moves to a new location...

         EventItem ev = new EventItem(EventItem.EType.MOVE_OBJECTIVE, Utility.Side.US, false, aTurn + 7, pope, "random",
              0, popeObj, "The Pope has changed location.", pope);
         aEvents.AddItem(ev);
         // And tour ends...
         EventItem ev2 = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.US, false, aTurn + 12, pope, "",
              0, popeObj, "The Pope has completed his tour.", pope);
         aEvents.AddItem(ev2);
      }
      /// <summary>
      /// Builds the Berlin rescue. A Warsaw Pact objective is to be killed, a Warsaw Pact guard
      /// arrives on the same turn and a US agent a turn later, and the objective is removed twelve
      /// turns on.
      /// </summary>
      private void AddPowerWomanEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string powerw = "Power Woman";
         // Create objective event...
         SpyItem pwObj = AddObjectiveEvent(locations, aEvents, powerw, Utility.Side.WARSAWPACT, "objective05", SpyItem.Gender.FEMALE,
             SpyItem.MissionType.NONE, 1, aTurn, "Berlin", "Kill", "Power Woman has captured 2 agents. Rescue(kidnap) them, then kill her.", SpyItem.IdentificationLevel.PARTIAL);
         // Only Rodrick uses expLevel; Klaus stays at level 1.
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         var spyName1 = GetRandomMaleName(locations, null);
         List<string> usedNames = new List<string>();
         usedNames.Add(spyName1);
         AddSpyEvent(locations, aEvents, aTurn, "Klaus", spyName1, "man01",
            "genericmale", SpyItem.Gender.MALE, Utility.Side.WARSAWPACT, Utility.Side.WARSAWPACT,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            "Berlin", "Warsaw Pact agent is guarding prisoners in Berlin!", powerw);
         var spyName2 = GetRandomMaleName(locations, usedNames);
         usedNames.Add(spyName2);
         // Spotting report...
         AddSpyEvent(locations, aEvents, aTurn + 1, "Rodrick", spyName2,
            "man03", "genericmale", SpyItem.Gender.MALE, Side.US, Side.US,
            expLevel, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
            "Berlin", "A US agent arrives in Berlin to help with the rescue.", powerw);
         // Power Woman escapes...
         int nextTurn = aTurn + 12;
         EventItem ev = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.US, false, nextTurn, powerw, "",
              0, pwObj, "Power Woman has gone off to another evil scheme.", powerw);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Builds the Monte Carlo story. A neutral objective is to be seduced at rule set 1 and
      /// kidnapped otherwise; a US bodyguard arrives a turn later, and a Warsaw Pact spy and a
      /// Soviet kidnapper two turns later. The objective is removed nine turns on.
      /// </summary>
      private void AddSonEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         // Create a fake agent/objective...
         string udelicate = "Son";
         int ruleSet = Utility.Work.Variations.RuleSetValue;
         // Son and the armor units are built by hand rather than through AddObjectiveEvent,
         // because their ADDOBJECTIVE event is filed under Side.OTHER while the unit keeps its own
         // side.
         SpyItem delicateObj = new SpyItem();
         // Passing "Son" makes SetObjectiveVulnerabilities pick seduction or kidnapping by rule
         // set, which matches the condition chosen below.
         List<SpyItem.Vulnerability> vl = GetStandardVulnerabilities(SpyItem.UnitType.OBJECTIVE, udelicate, SpyItem.Gender.MALE);
         delicateObj.SetCommon(SpyItem.GetNextSpyId(locations), udelicate, udelicate, SpyHistoryList.CreateNew(aTurn), vl,
            SpyItem.Gender.MALE, SpyItem.MissionType.NONE, 1, 0, SpyItem.UnitType.OBJECTIVE,
            "objective01", "objective01", Side.OTHER, Side.OTHER, SpyItem.MissionType.NONE, "", new Point(0, 0),
            100, 150, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            0, 20, SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
         // Needs to be kidnapped...
         EventItem ev = null;
         if (ruleSet < 2)
            ev = new EventItem(EventItem.EType.ADDOBJECTIVE, Side.OTHER, false, aTurn, "MonteCarlo", "Seduce", 0, delicateObj,
                 "We need to seduce (kidnap) an important politician's son in Monte Carlo.", "");
         else
            ev = new EventItem(EventItem.EType.ADDOBJECTIVE, Side.OTHER, false, aTurn, "MonteCarlo", "Kidnap", 0, delicateObj,
                 "We need to kidnap an important politician's son in Monte Carlo.", "");
         aEvents.AddItem(ev);
         // Bodyguard...
         string spyName1 = GetRandomMaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         // Leticia's public name is drawn now and stays reserved even at rule set 1, where she is
         // not placed.
         string spyName12 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName12);
         AddSpyEvent(locations, aEvents, aTurn + 1, "Will", spyName1,
             "man07", "genericmale", SpyItem.Gender.MALE, Utility.Side.US, Utility.Side.US,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.FULLY),
             "MonteCarlo", "An American agent has arrived in Monte Carlo.", "" + udelicate);
         // Additional agent...
         if (ruleSet > 1)
         {
            AddSpyEvent(locations, aEvents, aTurn + 2, "Leticia", spyName12,
                "woman07", "genericfemale", SpyItem.Gender.FEMALE, Side.WARSAWPACT, Side.WARSAWPACT,
                1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED),
                "MonteCarlo", "", "" + udelicate);
         }
         // kidnapper...
         spyName1 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName1);
         // Blasha is Soviet, with US as her original side.
         AddSpyEvent(locations, aEvents, aTurn + 2, "Blasha", spyName1,
             "woman05", "genericfemale", SpyItem.Gender.FEMALE, Side.SOVIET, Side.US,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
             "MonteCarlo", "A Soviet spy is after the child!", "" + udelicate);
         // And objective goes away later...
         EventItem ev2 = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, aTurn + 9, "Son", "",
              0, delicateObj, "The child has been placed under protection.", "" + udelicate);
         aEvents.AddItem(ev2);
      }
      /// <summary>
      /// Sends three NATO spies to Moscow over two turns and adds no objective. Roe's message
      /// points at the KGB Leader that AddStartingSpies places in Moscow.
      /// </summary>
      private void AddRetributionEvents(LocationList locations, EventList aEvents, int aTurn)
      {
         string retribution = "Retribution";
         string spyName1 = GetRandomMaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         string spyName12 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName12);
         AddSpyEvent(locations, aEvents, aTurn, "Ric", spyName1,
             "man03", "genericmale", SpyItem.Gender.MALE, Side.NATO, Side.NATO,
             1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
             "Moscow", "NATO wants serious retribution for Power Woman.", "" + retribution);
         // Roe is level 2 from rule set 3; Ric and Rac stay at level 1.
         AddSpyEvent(locations, aEvents, aTurn + 1, "Roe", spyName12,
            "woman02", "genericfemale", SpyItem.Gender.FEMALE, Side.NATO, Side.NATO,
            (Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1), SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "Moscow", "NATO wants KGB Leader dead or dead.", "" + retribution);
         spyName1 = GetRandomMaleName(locations, usedNames);
         usedNames.Add(spyName1);
         AddSpyEvent(locations, aEvents, aTurn + 1, "Rac", spyName1,
            "man04", "genericmale", SpyItem.Gender.MALE, Side.NATO, Side.NATO,
            1, SpyItem.MissionType.NONE, VariationIdent(SpyItem.IdentificationLevel.MOSTLY),
            "Moscow", "", "" + retribution);
      }
      /// <summary>
      /// Builds an armor formation as an objective at aLocName, with vulnerabilities looked up by
      /// aUnitName and its side kept as aSide. Its ADDOBJECTIVE event is filed under Side.OTHER,
      /// and the formation is removed nine turns later.
      /// </summary>
      private void AddArmorEvent(LocationList locations, EventList aEvents, int aTurn, string aLocName, string aUnitName, Side aSide)
      {
         SpyItem armorObj = new SpyItem();
         List<SpyItem.Vulnerability> vl = GetStandardVulnerabilities(SpyItem.UnitType.OBJECTIVE, aUnitName, SpyItem.Gender.MALE);
         armorObj.SetCommon(SpyItem.GetNextSpyId(locations), aUnitName, aUnitName, SpyHistoryList.CreateNew(aTurn), vl, SpyItem.Gender.MALE,
            SpyItem.MissionType.NONE, 1, 0, SpyItem.UnitType.OBJECTIVE,
            "objective02", "objective02", aSide, aSide, SpyItem.MissionType.NONE, "", new Point(0, 0),
            100, 150, VariationIdent(SpyItem.IdentificationLevel.PARTIAL),
            0, 20, SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
         // Add Objective unit...
         EventItem ev = new EventItem(EventItem.EType.ADDOBJECTIVE, Side.OTHER, false, aTurn, aLocName,
             "Investigate", 0, armorObj,
             "A new " + aUnitName + "  formation has appeared in " + aLocName + ".", "");
         aEvents.AddItem(ev);
         EventItem ev2 = new EventItem(EventItem.EType.REMOVE_OBJECTIVE, Utility.Side.OTHER, false, aTurn + 9, aUnitName, "",
              0, armorObj, "The " + aUnitName + "  formation moves on.", aUnitName);
         aEvents.AddItem(ev2);
      }

      /// <summary>
      /// Fills the emptied map before any event is built. It places named starters in Paris, Moscow
      /// and Washington and the KGB Leader objective with its kill condition, then adds random
      /// extras whose counts depend on the rule set.
      /// </summary>
      private void AddStartingSpies(LocationList locations, VictoryCondition victory)
      {
         // Rule set 1 is the easier mode: no neutral or Warsaw Pact starters, and NATO slots go to
         // the US. Rule set 2 keeps a single Warsaw Pact agent, drops Piotr, and limits the extra
         // Soviets to one.
         bool easierMode = (Utility.Work.Variations.RuleSetValue == 1);
         bool noWPMode = (Utility.Work.Variations.RuleSetValue == 2);
         // Athena, Ivan, Ivana and Chuck use expLevel. At level 2 Athena keeps SEDUCE and Ivan
         // keeps ASSASSINATE, while at level 1 both lose them; Ivana and Chuck at level 2 get
         // random specialties.
         int expLevel = Utility.Work.Variations.RuleSetValue >= 3 ? 2 : 1;
         // usedNames grows with every named starter, and the pickers also exclude every spy
         // already on the map, so no two starters share a name.
         string spyName1 = GetRandomMaleName(locations, null);
         List<string> usedNames = new List<string>() { spyName1 };
         string spyName2 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName2);
         // Paris gets the three western starters. Pierra is US at rule set 1 and NATO otherwise.
         AddSpyToLocation(locations, "Paris", "Michael", spyName1,
            Utility.Side.US, 1, SpyItem.MissionType.NONE, SpyItem.Gender.MALE, SpyItem.UnitType.AGENT,
            "man02", "man02", VariationIdent(SpyItem.IdentificationLevel.FULLY), new Point(0, 0), 0);
         AddSpyToLocation(locations, "Paris", "Athena", spyName2,
            Utility.Side.US, expLevel, SpyItem.MissionType.SEDUCE, SpyItem.Gender.FEMALE, SpyItem.UnitType.AGENT,
            "woman03", SpyItem.GetGenericPublicFigureName(SpyItem.Gender.FEMALE), VariationIdent(SpyItem.IdentificationLevel.FULLY), new Point(0, 0), 0);
         spyName2 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName2);
         AddSpyToLocation(locations, "Paris", "Pierra", spyName2,
            (easierMode ? Side.US : Side.NATO), 1, SpyItem.MissionType.NONE, SpyItem.Gender.FEMALE, SpyItem.UnitType.AGENT,
            "woman08", SpyItem.GetGenericPublicFigureName(SpyItem.Gender.FEMALE), VariationIdent(SpyItem.IdentificationLevel.MOSTLY), new Point(0, 0), 0);
         spyName1 = GetRandomMaleName(locations, usedNames);
         usedNames.Add(spyName1);
         // Moscow holds the Soviet and Warsaw Pact starters and, further down, the KGB Leader
         // objective.
         AddSpyToLocation(locations, "Moscow", "Ivan", spyName1,
            Utility.Side.SOVIET, expLevel, SpyItem.MissionType.ASSASSINATE, SpyItem.Gender.MALE, SpyItem.UnitType.AGENT,
            "man01", "man01", VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED), new Point(0, 0), 0);
         if (!easierMode)
         {
            // This random neutral male is placed at once, so every later name pick sees both of
            // his names on the map.
            CreateRandomSpy(locations, Utility.Side.OTHER, 1, SpyItem.Gender.MALE, "Moscow",
                 0, VariationIdent(SpyItem.IdentificationLevel.UNIDENTIFIED));
            spyName2 = GetRandomFemaleName(locations, usedNames);
            usedNames.Add(spyName2);
            AddSpyToLocation(locations, "Moscow", "Ivana", spyName2,
               Side.WARSAWPACT, expLevel, SpyItem.MissionType.NONE, SpyItem.Gender.FEMALE, SpyItem.UnitType.AGENT,
               "woman02", SpyItem.GetGenericPublicFigureName(SpyItem.Gender.FEMALE), VariationIdent(SpyItem.IdentificationLevel.PARTIAL), new Point(0, 0), 0);
            if (!noWPMode)
            {
               spyName1 = GetRandomMaleName(locations, usedNames);
               usedNames.Add(spyName1);
               AddSpyToLocation(locations, "Moscow", "Piotr", spyName1,
                  Utility.Side.SOVIET, 1, SpyItem.MissionType.NONE, SpyItem.Gender.MALE, SpyItem.UnitType.AGENT,
                  "man02", "man02", VariationIdent(SpyItem.IdentificationLevel.PARTIAL), new Point(0, 0), 0);
            }
         }
         spyName2 = GetRandomFemaleName(locations, usedNames);
         usedNames.Add(spyName2);
         AddSpyToLocation(locations, "Moscow", "Ursula", spyName2,
             Utility.Side.SOVIET, 1, SpyItem.MissionType.NONE, SpyItem.Gender.FEMALE, SpyItem.UnitType.AGENT,
             "woman03", SpyItem.GetGenericPublicFigureName(SpyItem.Gender.FEMALE), VariationIdent(SpyItem.IdentificationLevel.PARTIAL), new Point(0, 0), 0);
         // Objective...
         AddSpyToLocation(locations, "Moscow", "KGB Leader", "KGB Leader",
            Utility.Side.SOVIET, 1, SpyItem.MissionType.NONE, SpyItem.Gender.MALE, SpyItem.UnitType.OBJECTIVE,
            "objective01", "objective01", VariationIdent(SpyItem.IdentificationLevel.PARTIAL), new Point(0, 0), 0);
         // Victory condition...
         AddObjectiveToVictory(victory, "KGB Leader", "objective01", Side.SOVIET, "Kill");
         // American starting agent...
         spyName1 = GetRandomMaleName(locations, usedNames);
         usedNames.Add(spyName1);
         // Chuck is passed FULLY directly. VariationIdent would return FULLY for him in any case.
         AddSpyToLocation(locations, "Washington", "Chuck", spyName1,
            Utility.Side.US, expLevel, SpyItem.MissionType.NONE, SpyItem.Gender.MALE, SpyItem.UnitType.AGENT,
            "man07", "man07", SpyItem.IdentificationLevel.FULLY, new Point(0, 0), 0);

         // Other starting agents...
         int agentDice = Utility.rnd.Next(300) / 100 + 8;       // 8,9,10 extra neutral agents in the field...
         // Next(300) / 100 gives 0, 1 or 2 with equal chance, so there are 8, 9 or 10 neutrals.
         // They may land in Moscow, because aExcludeMoscow is false for them.
         if (!easierMode)
         {
            for (int i = 0; i < agentDice; i++)
            {
               // Neutrals...
               CreateRandomSpy(locations, Utility.Side.OTHER, 1, null, null, 0,
                  VariationIdent(SpyItem.RandomIdentToPartial()), false);
            }

            // Next(200) / 100 is 0 or 1, giving 1 or 2 Warsaw Pact extras, and rule set 2 sets
            // this to 1. The Warsaw Pact, Democratic and Soviet extras keep out of Moscow; the
            // final US extras do not.
            agentDice = Utility.rnd.Next(200) / 100 + 1;        // 1 or 2 Warsaw Pact agents...
            if (noWPMode) agentDice = 1;
            for (int i = 0; i < agentDice; i++)
            {
               CreateRandomSpy(locations, Utility.Side.WARSAWPACT, 1, null, null, 0,
                  VariationIdent(SpyItem.RandomIdentToPartial()), true);
            }
         }
         // The Democratic extras are US at rule set 1 and NATO otherwise. They are passed MOSTLY
         // through VariationIdent, so they end MOSTLY or FULLY.
         agentDice = Utility.rnd.Next(200) / 100 + 1;        // 1 or 2 extra Democratic agents...
         for (int i = 0; i < agentDice; i++)
            CreateRandomSpy(locations, (easierMode ? Utility.Side.US : Utility.Side.NATO), 1, null, null, 0,
               VariationIdent(SpyItem.IdentificationLevel.MOSTLY), true);
         if ((easierMode || noWPMode))
         {
            agentDice = 1;
         }
         else
         {
            // With all rule-set modes available, the extra Soviets number 2-3.
            agentDice = Utility.rnd.Next(200) / 100 + 2;        // 2 or 3 extra Soviet agents...
         }
         for (int i = 0; i < agentDice; i++)
         {
            CreateRandomSpy(locations, Utility.Side.SOVIET, 1, null, null, 0,
               VariationIdent(SpyItem.RandomIdentToPartial()), true);
         }
         // Extra Americans number 2-3, or 1-2 in easier mode. VariationIdent is not applied to
         // them, so they are always fully identified.
         agentDice = Utility.rnd.Next(200) / 100 + 2 - (easierMode ? 1 : 0);        // 2 or 3 extra American agents, one fewer in easier mode...
         for (int i = 0; i < agentDice; i++)		// Americans always identified...
         {
            CreateRandomSpy(locations, Utility.Side.US, 1, null, null, 0,
               SpyItem.IdentificationLevel.FULLY);
         }
      }

      public static SpyItem.IdentificationLevel VariationIdent(SpyItem.IdentificationLevel aIdent)
      {
         // Each variation can only raise visibility. NO_SPY_HIDE is checked first and forces
         // FULLY, so when both variations are set it overrides the UNIDENTIFIED-to-PARTIAL lift.
         if (Utility.Work.Variations.GetType(VariationItem.VType.NO_SPY_HIDE) != null)
            return SpyItem.IdentificationLevel.FULLY;
         // For example, PARTIAL or MOSTLY pass through unchanged under NO_SPY_UNIDENTIFIED; only
         // UNIDENTIFIED is raised.
         if (Utility.Work.Variations.GetType(VariationItem.VType.NO_SPY_UNIDENTIFIED) != null && aIdent == SpyItem.IdentificationLevel.UNIDENTIFIED)
            return SpyItem.IdentificationLevel.PARTIAL;
         return aIdent;
      }
      /// <summary>
      /// Schedules the arrival of one random spy at aLocName, with both side and original side set
      /// to aSide. No specialty is requested, so a spy of level 2 or more gets a random one in
      /// AddSpyEvent.
      /// </summary>
      public static void AddRandomSpyEvent(LocationList aLocations, string aLocName, EventList aEvents, Utility.Side aSide, int aExpLevel, int aTurn,
              SpyItem.Gender? aGender, SpyItem.IdentificationLevel aIdent, string aMessage, string aParentEvent)
      {
         string spyName, spyName2, spyFigure, spyFigType;
         // With no gender given, one is drawn at random, and the figure and both names follow that
         // gender.
         SpyItem.Gender gend = aGender.HasValue ? aGender.Value : RandomGame.GetRandomGender();
         RandomGame.GetRandomFigure(gend, out spyFigure, out spyFigType);
         // The list is new, so the two names avoid each other and every name on the map or in the
         // event list, but not any list the caller is building.
         List<string> usedNames = new List<string>();
         RandomGame.GetRandomNamePair(aLocations, gend, usedNames, out spyName, out spyName2);

         RandomGame.AddSpyEvent(aLocations, aEvents, aTurn, spyName, spyName2, spyFigure, spyFigType, gend, aSide, aSide,
            aExpLevel, SpyItem.MissionType.NONE, RandomGame.VariationIdent(aIdent),
            aLocName, aMessage, aParentEvent);
      }
      /// <summary>
      /// Any gender other than MALE takes a female figure and the generic female public figure.
      /// </summary>
      public static void GetRandomFigure(SpyItem.Gender gender, out string figureName, out string genericFig)
      {
         if (gender == SpyItem.Gender.MALE)
         {
            figureName = RandomGame.GetRandomMaleFigureName();
            genericFig = "genericmale";
         }
         else
         {
            figureName = RandomGame.GetRandomFemaleFigureName();
            genericFig = "genericfemale";
         }
      }
      /// <summary>
      /// Creates the SpyItem for a future arrival and files it as an ADDSPY event; the spy is
      /// placed on no location here. startTurn serves both as the event turn and as the start of
      /// the spy's history.
      /// </summary>
      public static void AddSpyEvent(LocationList locations, EventList aEvents, int startTurn, string aSpyName, string aSpyPublicName,
             string aFigureName, string aPublicFigureName, SpyItem.Gender aGender, Utility.Side aSide, Utility.Side aOrigSide,
             int aExpLevel, SpyItem.MissionType aSpecialty, SpyItem.IdentificationLevel aIdent,
             string aLocName, string aDesc, string aParentEvent)
      {
         SpyItem spy = new SpyItem();
         SpyItem.MissionType spec = aSpecialty;
         // Specialty is normalised to experience. Level 2 and up with no specialty gets a random
         // one, and below level 2 any requested specialty is dropped. For example, Steele at level
         // 1 asked for ASSASSINATE but ends with NONE.
         if (aExpLevel >= 2 && aSpecialty == SpyItem.MissionType.NONE)   // Ok to have specialty...
            spec = SpyItem.GetRandomSpecialty();
         else if (aExpLevel < 2 && aSpecialty != SpyItem.MissionType.NONE)
            spec = SpyItem.MissionType.NONE;

         List<SpyItem.Vulnerability> vl;
         // Any name that contains "Explosive", including both decoys, can only be investigated.
         // This matches the "Investigate Explosive" objective condition.
         if (aSpyName.Contains("Explosive"))
            vl = new List<SpyItem.Vulnerability>() { SpyItem.Vulnerability.INVESTIGATION };
         else
            vl = GetStandardVulnerabilities(SpyItem.UnitType.AGENT, null, aGender);

         spy.SetCommon(SpyItem.GetNextSpyId(locations), aSpyName, aSpyPublicName, SpyHistoryList.CreateNew(startTurn), vl, aGender,
                  spec, aExpLevel, 0, SpyItem.UnitType.AGENT,
                  aFigureName, aPublicFigureName, aSide, aOrigSide, SpyItem.MissionType.NONE, "", new Point(0, 0),
                  100, 150, aIdent, 0, 20, SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL,
                  SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
         // Spy arrivals are always filed under Side.OTHER, whatever side the spy belongs to. The
         // spy's own side is carried by the SpyItem.
         EventItem ev = new EventItem(EventItem.EType.ADDSPY, Utility.Side.OTHER, false, startTurn, aLocName, "", startTurn, spy,
              aDesc, aParentEvent);
         aEvents.AddItem(ev);
      }
      /// <summary>
      /// Creates an objective unit and files its ADDOBJECTIVE event with aCondition as the
      /// condition text. Real and public names are the same, and so are the two figures, and the
      /// vulnerabilities come from the objective name.
      /// </summary>
      public static SpyItem AddObjectiveEvent(LocationList locations, EventList aEvents, string aObjName, Utility.Side aSide,
            string aFigureName, SpyItem.Gender aGender, SpyItem.MissionType aSpecialty, int aExpLevel, int aStartTurn,
            string aLocName, string aCondition, string aDesc, SpyItem.IdentificationLevel aIdent)
      {
         List<SpyItem.Vulnerability> vl;
         SpyItem obj = new SpyItem();
         SpyItem.MissionType spec;
         // Specialty follows the same experience rule as spies. Almost every objective here is
         // level 1, so it ends up NONE.
         if (aExpLevel >= 2 && aSpecialty == SpyItem.MissionType.NONE)   // Ok to have specialty...
            spec = SpyItem.GetRandomSpecialty();
         else if (aExpLevel < 2 && aSpecialty != SpyItem.MissionType.NONE)
            spec = SpyItem.MissionType.NONE;
         else
            spec = aSpecialty;
         vl = GetStandardVulnerabilities(SpyItem.UnitType.OBJECTIVE, aObjName, aGender);
         obj.SetCommon(SpyItem.GetNextSpyId(locations), aObjName, aObjName, SpyHistoryList.CreateNew(aStartTurn),
                  vl, aGender, spec,
                  aExpLevel, 0, SpyItem.UnitType.OBJECTIVE,
                  aFigureName, aFigureName, aSide, aSide, SpyItem.MissionType.NONE, "", new Point(0, 0),
                  100, 150, aIdent, 0, 20,
                  SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
         // The objective event is filed under the objective's own side. The returned SpyItem is
         // the object that later MOVE_OBJECTIVE and REMOVE_OBJECTIVE events refer to.
         EventItem ev = new EventItem(EventItem.EType.ADDOBJECTIVE, aSide, false, aStartTurn, aLocName, aCondition, 0, obj, aDesc, "");
         aEvents.AddItem(ev);
         return obj;
      }
      /// <summary>
      /// Places one random spy on the map at once, unlike AddRandomSpyEvent, which schedules an
      /// arrival. The spy requests no specialty, so level 2 and up get a random one in
      /// AddSpyToLocation.
      /// </summary>
      public static void CreateRandomSpy(LocationList aLocations, Utility.Side aSide, int aExpLevel,
            SpyItem.Gender? aGender, string aLocName, int aTurn, SpyItem.IdentificationLevel aIdent, bool aExcludeMoscow = false)
      {
         if (aLocName == null)
         {
            // With no location given, a random one is chosen; aExcludeMoscow only applies in that
            // case.
            Location loc = RandomGame.GetRandomLocation(aLocations, aExcludeMoscow);
            aLocName = loc.Name;
         }
         SpyItem.Gender gend = aGender.HasValue ? aGender.Value : RandomGame.GetRandomGender();
         string spyName, spyName2, spyFigure;
         List<string> usedNames = new List<string>();
         // usedNames is new, so the two names differ from each other and from every placed spy and
         // event name.
         GetRandomNamePair(aLocations, gend, usedNames, out spyName, out spyName2);
         if (gend == SpyItem.Gender.MALE)
            spyFigure = RandomGame.GetRandomMaleFigureName();
         else
            spyFigure = RandomGame.GetRandomFemaleFigureName();
         RandomGame.AddSpyToLocation(aLocations, aLocName, spyName, spyName2, aSide, aExpLevel, SpyItem.MissionType.NONE, gend,
            SpyItem.UnitType.AGENT, spyFigure, SpyItem.GetGenericPublicFigureName(gend),
            aIdent, new Point(0, 0), aTurn);
      }

      /// <summary>
      /// The exclusions list must not be null, because both chosen names are added to it. This lets
      /// the caller keep building the same used list. Both a male and a female name are drawn, but
      /// only the one matching the gender is kept.
      /// </summary>
      public static void GetRandomNamePair(LocationList aLocations, SpyItem.Gender gender, List<string> exclusions, out string name, out string name2)
      {
         string spyName1 = RandomGame.GetRandomMaleName(aLocations, exclusions);
         string spyName2 = RandomGame.GetRandomFemaleName(aLocations, exclusions);
         name = (gender == SpyItem.Gender.MALE ? spyName1 : spyName2);
         exclusions.Add(name);
         // name is already in exclusions, so name2 differs from it unless every name is taken and
         // both become "All Names Taken".
         name2 = (gender == SpyItem.Gender.MALE ? RandomGame.GetRandomMaleName(aLocations, exclusions) :
                  RandomGame.GetRandomFemaleName(aLocations, exclusions));
         exclusions.Add(name2);
      }
      /// <summary>
      /// Adds an undecided condition for the named unit to victory. The condition text, such as
      /// "Kill" for the KGB Leader, is stored as given.
      /// </summary>
      private void AddObjectiveToVictory(VictoryCondition victory, string aSpyName, string aFigureName, Utility.Side aSide, string aDesc)
      {
         VictoryConditionItem item = new VictoryConditionItem(aSpyName, Utility.TriState.UNDECIDED,
            false, aFigureName, aSide, 0, aDesc);
         victory.Items.Add(item);
      }

      /// <summary>
      /// Places a unit directly on a location at once. Specialty follows the same experience rule
      /// as AddSpyEvent, and the absolute point and turn go to SetCommon unchanged.
      /// </summary>
      public static void AddSpyToLocation(LocationList locations, string aLocName, string aSpyName, string aSpyPublicName,
            Utility.Side aSide, int aExpLevel, SpyItem.MissionType aSpecialty, SpyItem.Gender aGender, SpyItem.UnitType aUnType,
            string aFigureName, string aPublicFigureName, SpyItem.IdentificationLevel aIdentLevel, Point aAbsoluteLocation, int aTurn)
      {
         Location loc = locations.GetByName(aLocName);
         // An unknown location name raises an error box and places no spy. The caller continues as
         // if the spy had been placed.
         if (loc == null)
         {
            ResultBox.ShowError("AddSpyToLocation: Can't find location '" + aLocName + "'");
            return;
         }
         List<SpyItem.Vulnerability> vl = GetStandardVulnerabilities(aUnType, aSpyName, aGender);
         SpyItem spy = new SpyItem();
         SpyItem.MissionType spec = aSpecialty;
         if (aExpLevel >= 2 && aSpecialty == SpyItem.MissionType.NONE)   // Ok to have specialty...
            spec = SpyItem.GetRandomSpecialty();
         else if (aExpLevel < 2 && aSpecialty != SpyItem.MissionType.NONE)
            spec = SpyItem.MissionType.NONE;

         spy.SetCommon(SpyItem.GetNextSpyId(locations), aSpyName, aSpyPublicName, SpyHistoryList.CreateNew(aTurn), vl, aGender, spec,
                  aExpLevel, 0, aUnType,
                  aFigureName, aPublicFigureName, aSide, aSide, SpyItem.MissionType.NONE, "", aAbsoluteLocation,
                  100, 150, aIdentLevel, 0, 20,
                  SpyItem.SeductionResults.FAIL, SpyItem.KidnapResults.FAIL, SpyItem.WreckResults.FAIL, SpyItem.InvestigateResults.FAIL);
         // Once added to loc.Spies, the unit is among the spies the name pickers read from the
         // locations, so later picks exclude its names.
         loc.Spies.AddItem(spy);
      }

      /// <summary>
      /// Returns a new list on each call. Agents get a fixed set plus one seduction entry by
      /// gender, and objectives get entries chosen by name alone.
      /// </summary>
      public static List<SpyItem.Vulnerability> GetStandardVulnerabilities(SpyItem.UnitType aUnType, string aName, SpyItem.Gender aGender)
      {
         var vl = new List<SpyItem.Vulnerability>();
         switch (aUnType)
         {
            case SpyItem.UnitType.AGENT:
               vl.Add(SpyItem.Vulnerability.ASSASSINATION);
               vl.Add(SpyItem.Vulnerability.DISTRACTION);
               vl.Add(SpyItem.Vulnerability.KIDNAPPING);
               vl.Add(SpyItem.Vulnerability.INVESTIGATION);
               // Agents can be seduced only by the opposite gender, so each one gets exactly one
               // seduction vulnerability.
               if (aGender == SpyItem.Gender.FEMALE)	// Male get seduced by females, and vv...
                  vl.Add(SpyItem.Vulnerability.SEDUCTION_BY_MALE);
               else
                  vl.Add(SpyItem.Vulnerability.SEDUCTION_BY_FEMALE);
               break;
            // Objective vulnerabilities depend only on the name; gender plays no part.
            case SpyItem.UnitType.OBJECTIVE:
               RandomGame.SetObjectiveVulnerabilities(aName, vl);
               break;
            // Any other unit type raises an error box and gets an empty list.
            default:
               ResultBox.ShowError("GetStandardVulnerabilities: UnType " + aUnType + " not listed.");
               return vl;
         }
         return vl;
      }
      public static void SetObjectiveVulnerabilities(string aName, List<SpyItem.Vulnerability> vulL)
      {
         // These cases must match the objective names passed to AddObjectiveEvent and the armor
         // unit names exactly. Any name not listed gets an error box and an objective with no
         // vulnerabilities.
         switch (aName)
         {
            case "City Hall":
            case "Power Plant":
            case "Lincoln Monument":
            case "Washington Monument":
            case "Ski Industry":
            case "Helsinki Railroad":
            case "Money Masters":
            case "Arctic Base":
            case "Budget Opposition Meeting":
            case "OPEC Expansion":
            case "Delicate Reactor":
               vulL.Add(SpyItem.Vulnerability.WRECKING);
               break;
            case "Commissar":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               break;
            case "Diplomat":
               vulL.Add(SpyItem.Vulnerability.SEDUCTION_BY_BOTH);
               break;
            case "Power Woman":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               break;
            case "Mastermind":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               vulL.Add(SpyItem.Vulnerability.KIDNAPPING);
               vulL.Add(SpyItem.Vulnerability.SEDUCTION_BY_MALE);
               break;
            case "KGB Leader":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               break;
            case "The Pope":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               break;
            case "Pres Kennedy":
            case "Pres Reagan":
            case "Mad Scientist":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               break;
            case "PM Thatcher":
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               vulL.Add(SpyItem.Vulnerability.KIDNAPPING);
               break;
            case "The Cuban" when Utility.Work.Variations.RuleSetValue < 2:
               // Below rule set 2 The Cuban has to be killed, the "Kill" condition AddCubanEvents
               // uses for that rule set.
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               break;
            // C# tries switch cases in order, so the guarded case above takes The Cuban below rule
            // set 2, and this plain case takes it from rule set 2 on.
            case "The Cuban":
            case "UNIX OS Inventor":
               vulL.Add(SpyItem.Vulnerability.SEDUCTION_BY_FEMALE);
               vulL.Add(SpyItem.Vulnerability.KIDNAPPING);
               break;
            case "Retired Spy":
            case "Lonely Annjulie":
               vulL.Add(SpyItem.Vulnerability.SEDUCTION_BY_MALE);
               break;
            case "Son":
               // Below rule set 2 the Son has to be seduced rather than kidnapped. This matches
               // the "Seduce" condition AddSonEvents uses for that rule set.
               if (Utility.Work.Variations.RuleSetValue < 2) vulL.Add(SpyItem.Vulnerability.SEDUCTION_BY_BOTH);
               else vulL.Add(SpyItem.Vulnerability.KIDNAPPING);
               break;
            // These names come from the defector, explosive and delicate builders. Each objective
            // gets investigation, assassination and kidnapping.
            case "Defector Chapman":
            case "Explosive Annie":
            case "Explosive Al":
            case "Your Son":
            case "Royal Agent":
               vulL.Add(SpyItem.Vulnerability.INVESTIGATION);
               vulL.Add(SpyItem.Vulnerability.ASSASSINATION);
               vulL.Add(SpyItem.Vulnerability.KIDNAPPING);
               break;

            // The armor names match the unit names AddEventToList passes to AddArmorEvent.
            case "Soviet Armor":
            case "Warsaw Pact Armor":
               vulL.Add(SpyItem.Vulnerability.INVESTIGATION);
               break;
            case "Greek Actress":
            case "Dormant Volcano":
            case "Tax Protest":
            case "War Protest":
               vulL.Add(SpyItem.Vulnerability.INVESTIGATION);
               break;
            case "Greek Collaborator":
               vulL.Add(SpyItem.Vulnerability.KIDNAPPING);
               break;
            default:
               ResultBox.ShowError("GetObjectiveVulnerabilities: Name '" + aName + "' not listed.");
               break;
         }
      }
      public static SpyItem.Gender GetRandomGender()
      {
         // A roll of 0-40 is 41 values out of 100, so a random spy is female about 41% of the
         // time.
         if (Utility.rnd.Next(100) <= 40)
            return SpyItem.Gender.FEMALE;
         return SpyItem.Gender.MALE;
      }
      public static string GetRandomFemaleFigureName()
      {
         // Figures 6 and 11 are left out so that a random female spy
         // never takes a figure used by Diamond; the ten remaining numbers are formatted with two
         // digits, for example 7 becomes "woman07".
         List<int> l = new List<int>() { 1, 2, 3, 4, 5, 7, 8, 9, 10, 12 };       // Don't do 6 or 11(causes Diamond)
         // SecureRnd returns an index below Count. It is used for figures, while names and
         // locations use Utility.rnd.
         int index = Utility.SecureRnd(l.Count);
         return string.Format("woman{0:00}", l[index]);
      }
      public static string GetRandomMaleFigureName()
      {
         // SecureRnd(8) + 1 gives 1 to 8, and any value from 5 up is then bumped by one, so the
         // result is 1-4 or 6-9 and never "man05". Five is the figure given to the Explosive,
         // Delicate, Irish, Polish and henchman units.
         int fig = Utility.SecureRnd(8) + 1;	// 1 to 8...
         if (fig >= 5) fig++;	// 1-4,6-9...
         return string.Format("man{0:00}", fig);
      }
      /// <summary>
      /// With aExcludeMoscow false, every location is a candidate.
      /// </summary>
      public static Location GetRandomLocation(LocationList aLocations, bool aExcludeMoscow)
      {
         List<Location> l = aLocations.Items.FindAll(x => (!(x.Name == "Moscow" && aExcludeMoscow)));
         // Scaling up by 100 and dividing back down still gives each location an equal chance. The
         // index is always below l.Count. An empty list would throw.
         int locNum = Utility.rnd.Next(100 * l.Count) / 100;
         return l[locNum];
      }
      public static string GetRandomMaleName(LocationList aLocations, List<string> aExclusions)
      {
         // Both the base list and the exclusions are rebuilt on every call, so no state is kept
         // between picks.
         List<string> l = RandomGame.GetBasicMaleNames(null);
         // The exclusions cover names in the current global event list, the caller's list, and
         // both the real and public names of every spy already placed. Spies created as future
         // events are not in Locations yet, so callers pass their own used lists to avoid clashes
         // within one event.
         List<string> allExclusions = (Utility.Work.Events == null) ? new List<string>() : Utility.Work.Events.GetAllNames();
         if (aExclusions != null) allExclusions.AddRange(aExclusions);
         var allSpies = aLocations.GetAllSpies();
         foreach (SpyItem s in allSpies)
         {
            // Both names of every placed spy are excluded, so a new spy's real or public name
            // never matches either name of a placed one.
            if (!allExclusions.Contains(s.NameValue)) allExclusions.Add(s.NameValue);
            if (!allExclusions.Contains(s.PublicNameValue)) allExclusions.Add(s.PublicNameValue);
         }
         List<string> l2 = Utility.RemoveExclusions(l, allExclusions);
         // Once every plain name is taken, the fallback is the name list with "2" appended. If
         // those are all taken too, a fixed "All Names Taken" string comes back instead of
         // throwing.
         if (l2.Count < 1)
         {
            // For example "Abel" becomes "Abel2". The suffixed names face the same exclusions as
            // the plain ones.
            l = RandomGame.GetBasicMaleNames("2");
            foreach (string s in l)
            {
               l2 = Utility.RemoveExclusions(l, allExclusions);
            }
            if (l2.Count < 1)
               return "All Names Taken";
         }
         // Each remaining name is equally likely.
         int nameIdx = Utility.rnd.Next(l2.Count);
         return l2[nameIdx];
      }
      /// <summary>
      /// Returns a new list on each call, so the suffix loop changes only that copy.
      /// </summary>
      private static List<string> GetBasicMaleNames(string aSuffix)
      {
         var names = new List<String> { "Abel", "Abraham", "Anthony", "Andre", "Bill", "Beauregard", "Brian", "Charles", "Chris", "Conrad", "Chiles",
                     "Dale", "Daniel", "David", "Donald", "Douglas", "Edward", "Earl", "Earnest", "Eugene", "Fredrick", "Forrest", "Frank",
                     "Gary", "Gerald", "Glen", "Gordon", "Grant", "Harold", "Henry", "Hugh", "Ichabod", "Ian", "Isaac", "Irwin", "Isaiah",
                     "Jack", "Jason", "Johann", "John", "Joseph", "Jose", "Juan", "Karl", "Kenneth", "Kirk", "Kyle", "Luke",
                     "Larry", "Lee", "Linder", "Mark", "Martin", "Mason", "Marcus", "Miles", "Mitchell", "Nathan", "Nick", "Norman"
                     , "Oscar", "Ollie", "Paul", "Peter", "Rick", "Robert", "Ronald", "Ryan", "Sam", "Scott", "Shane", "Stephen", "Tim"
                     , "Theodore", "Tom", "Tyler", "Uriah", "Ulysses", "Uther", "Uli", "Vernon", "Victor", "Vaughn", "Wally", "Walter"
                     , "Warren", "William", "Xavier", "Xiang", "Xanto", "Yin", "Yoshi", "Yuri", "Zachary" ,"Zane", "Zoltan" };
         if (aSuffix != null)
            for (int i = 0; i < names.Count; i++)
               names[i] = names[i] + aSuffix;
         return names;
      }
      /// <summary>
      /// Same steps as GetRandomMaleName, using the female list with the same "2" fallback and the
      /// same "All Names Taken" result.
      /// </summary>
      public static string GetRandomFemaleName(LocationList aLocations, List<string> aExclusions)
      {
         List<string> l = RandomGame.GetBasicFemaleNames(null);
         List<string> allExclusions = (Utility.Work.Events == null) ? new List<string>() : Utility.Work.Events.GetAllNames();
         if (aExclusions != null) allExclusions.AddRange(aExclusions);
         var allSpies = aLocations.GetAllSpies();
         foreach (SpyItem s in allSpies)
         {
            if (!allExclusions.Contains(s.NameValue)) allExclusions.Add(s.NameValue);
            if (!allExclusions.Contains(s.PublicNameValue)) allExclusions.Add(s.PublicNameValue);
         }
         List<string> l2 = Utility.RemoveExclusions(l, allExclusions);
         if (l2.Count < 1)
         {
            l = RandomGame.GetBasicFemaleNames("2");
            foreach (string s in l)
            {
               l2 = Utility.RemoveExclusions(l, allExclusions);
            }
            if (l2.Count < 1)
               return "All Names Taken";
         }
         int nameIdx = Utility.rnd.Next(l2.Count);
         return l2[nameIdx];
      }
      /// <summary>
      /// A new list on each call, so adding a suffix never changes the base names.
      /// </summary>
      private static List<string> GetBasicFemaleNames(string aSuffix)
      {
         var names = new List<string>
               { "Annette", "Alice", "Abigail", "Ashley", "Barbara", "Bonnie", "Brianna", "Bianca", "Brooke", "Christine", "Carmen", "Chloe",
                "Crystal", "Caitlin", "Claudia", "Darla", "Denise", "Dinah", "Daphne", "Ellen", "Esther", "Frieda", "Francisca", "Grace",
                "Gabriella", "Gwen", "Gigi", "Holly", "Heather", "Hannah", "Heidi", "Heather", "Helena", "Irene", "Ida", "Isabella",
                "Isis", "Ingrid", "Ivy", "Janet", "Jade", "Jasmine", "Jennifer", "Jessie", "Jocelyn", "Karen", "Kathrine",
                "Kayla", "Kiara", "Kristin", "Lola", "Lily", "Lisa", "Lydia", "Lucy", "Louise", "Marian", "Molly",
                "Mia", "Megan", "Maddie", "Nancy", "Nubia", "Naomi", "Natalie", "Nicole", "Nikita", "Olla", "Odette",
                "Olivia", "Octavia", "Olive", "Pauline", "Penny", "Pearl", "Patricia", "Priscilla", "Quinta", "Queen", "Rachel", "Ronette", "Rhoda", "Raven", "Rebecca",
                "Samantha", "Sally", "Sarah", "Sophia", "Sharon", "Tara", "Tina", "Tania", "Tamara", "Teresa", "Trisha",
                "Udette", "Uma", "Uzuri", "Urbana", "Valarie", "Velma", "Violet", "Vanessa", "Wendy", "Winter", "Wilma", "Wanda",
                "Xandra", "Xena", "Xylia", "Yvonne", "Yolana", "Yuri", "Yaritza", "Zelda", "Zoe", "Zuri" };

         if (aSuffix != null)
            for (int i = 0; i < names.Count; i++)
               names[i] = names[i] + aSuffix;
         return names;
      }
   }		// End class
}
