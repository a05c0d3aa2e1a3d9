/*
 * Holds the working state of a game: lists of locations, events, offmap spies, variations and
 * players, the victory condition, turn counters and a few flags. Set copies another instance into
 * this one, giving each list a new object built from the source. ToXML and FromXML convert the
 * whole object with XmlSerializer and log and rethrow any error as an Exception carrying the
 * original. WriteFile and ReadFile wrap those calls for files and report failure as false.
 * ReadFile parses, optionally randomizes through RandomGame, then Set copies the result into this
 * instance.
 */
using NLog;
using System;
using System.IO;
using System.Xml.Serialization;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib {
    public class WorkingValues {
        /// <summary>
        /// XmlSerializer writes and reads public fields and public read/write properties, so these
        /// fields and the m-prefixed ones all end up in the XML.
        /// </summary>
        public LocationList Locations = null;
        public VictoryCondition Victory = null;
        public EventList Events = null;
        public SpyList Offmap = null;
        public VariationList Variations = null;
        public PlayerList Players = null;
        public Boolean YouDied { get; set; } = false;
        public int mTurn;
        public int mLastTurn;
        public Boolean mOrderedAlly = false;
        public int mSeductionsThisGame = 0;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor in FromXML. It leaves the lists null
        /// and both turns 0, unlike SetInitialValues, which uses -1.
        /// </summary>
        public WorkingValues() {
        }

        /// <summary>
        /// A null source gives fresh empty lists and turn -1; any other source is copied through
        /// Set.
        /// </summary>
        public WorkingValues(WorkingValues aWv) {
            if (aWv == null) {
                SetInitialValues();
                return;
            }
            Set(aWv);
        }

        /// <summary>
        /// The given objects are stored as passed, not copied as Set does.
        /// </summary>
        public WorkingValues(LocationList aLocations, VictoryCondition aVictory, EventList aEvents, int aTurn, int aLastTurn,
            Boolean aOrderedAlly, SpyList aOffmap, VariationList aVariations, PlayerList aPlayers, int aSeductions) {
            YouDied = false;
            Locations = aLocations;
            Victory = aVictory;
            Events = aEvents;
            mTurn = aTurn;
            mLastTurn = aLastTurn;
            mOrderedAlly = aOrderedAlly;
            Offmap = aOffmap;
            Variations = aVariations;
            Players = aPlayers;
            mSeductionsThisGame = aSeductions;
        }

        private void SetInitialValues() {
            Locations = new LocationList();
            Victory = new VictoryCondition();
            Events = new EventList();
            Offmap = new SpyList();
            Variations = new VariationList();
            Players = new PlayerList();
            mTurn = -1;
            mLastTurn = -1;
            mOrderedAlly = false;
            mSeductionsThisGame = 0;
            YouDied = false;
        }

        public void Set(WorkingValues aFrom) {
            // Locations and Victory go straight to their copy constructors. The four lists below
            // fall back to an empty list when the source holds null.
            Locations = new LocationList(aFrom.Locations);
            Victory = new VictoryCondition(aFrom.Victory);
            Events = (aFrom.Events == null) ? new EventList() : new EventList(aFrom.Events);
            Offmap = (aFrom.Offmap == null) ? new SpyList() : new SpyList(aFrom.Offmap);
            Variations = (aFrom.Variations == null) ? new VariationList() : new VariationList(aFrom.Variations);
            Players = (aFrom.Players == null) ? new PlayerList() : new PlayerList(aFrom.Players);
            mTurn = aFrom.mTurn;
            mLastTurn = aFrom.mLastTurn;
            mOrderedAlly = aFrom.mOrderedAlly;
            mSeductionsThisGame = aFrom.mSeductionsThisGame;
            YouDied = aFrom.YouDied;
        }

        public string ToXML() {
	        XmlSerializer s;
            try
	        {
                s = new XmlSerializer(typeof(WorkingValues));
                using (StringWriter textWriter = new Utf8StringWriter())
                {
                    s.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
	        }
	        catch (Exception e)
	        {
		        // The error is logged, then wrapped in an Exception whose message is "ToXML" and
		        // whose inner exception is the original.
		        logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
	        }
        }
	
        /// <summary>
        /// Returns a new object and leaves this instance unchanged.
        /// </summary>
        public WorkingValues FromXML(string xml) {
            WorkingValues result = null;
    
            // Null or empty text returns null without parsing. In ReadFile, an empty file read
            // without randomizing passes null to Set, which throws on aFrom.Locations, and the
            // catch there returns false.
            if(xml != null && xml.Length > 0) {
                try {
                    XmlSerializer s = new XmlSerializer(typeof(WorkingValues));
                    result = (WorkingValues) s.Deserialize(new StringReader(xml));
                } catch(Exception e) {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            return result;
        }

        public Boolean WriteFile(string fileName) {
            try {
                // The writer is disposed even when Write throws, so the file is not left open.
                using StreamWriter writer = new StreamWriter(fileName);
                writer.Write(ToXML());
                writer.Close();
            } catch (Exception ex) {
                // Errors from ToXML or from opening and writing the file end here, are logged at
                // Info level and become false.
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        public Boolean ReadFile(string fileName, bool aRandomizeGame) {
            try {
                using StreamReader reader = new StreamReader(fileName);
                string xml = reader.ReadToEnd();
                reader.Close();

                WorkingValues wv = FromXML(xml);
                if (aRandomizeGame) {
                    // Randomizing works on the parsed object before anything is copied into this
                    // instance.
                    wv = RandomGame.CreateRandomGame(wv);
                }

                // The loaded state is copied into this object, so references others hold to it see
                // the new game.
                Set(wv);
            
            } catch (Exception ex) {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when no variation list is set; otherwise the lookup goes to
        /// Variations.GetType.
        /// </summary>
        public VariationItem GetVType(VariationItem.VType aVType) {
            if (this.Variations == null) return null;
            return this.Variations.GetType(aVType);
        }
    
        public void AdjustBudget(Utility.Side aSide) {
        }

        /// <summary>
        /// A single static logger is used by every instance.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
