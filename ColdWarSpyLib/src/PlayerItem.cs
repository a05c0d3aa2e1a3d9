/*
 * Holds one side's budget and savings for the spy game, and round-trips that state through XML
 * strings and files. CreateBudget sets the budget to 100 for each spy of this side in every
 * location of a LocationList. Each UpkeepBuySpy call banks any budget surplus over the current spy
 * cost into savings. Once savings reach 1300, it spends them on a spy, lowers the budget by 100
 * and, except for the OTHER side, posts a replacement-spy event. Side, budget and savings are the
 * whole state, shared by the constructors, Set, Reset and the XML helpers.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NLog;
using WpfGameLib;

namespace ColdWarSpyLib
{
    /// <summary>
    /// Budget and savings of one side
    /// </summary>
    [Serializable]
    public class PlayerItem
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public static string CLASS_NAME = typeof(PlayerItem).ToString();
        /// <summary>
        /// Cost charged per spy of this side, both when building the budget and when pricing
        /// upkeep; a bought spy also lowers the budget by this amount.
        /// </summary>
        public const int LEVEL1_SPY_COST = 100;

        private Utility.Side mSide;
        /// <summary>
        /// Starts at -1 after Reset, so it is only meaningful once set, loaded or built by
        /// CreateBudget.
        /// </summary>
        private int mBudget;
        /// <summary>
        /// Also starts at -1 after Reset, so the first surplus added in UpkeepBuySpy is reduced by
        /// one.
        /// </summary>
        private int mSavings;

        #region Properties
        public Utility.Side SideValue
        { get
            {
                return mSide;
            }
            set
            {
                mSide = value;
            } }

        public int BudgetValue
        { get
            {
                return mBudget;
            }
            set
            {
                mBudget = value;
            } }

        public int SavingsValue
        { get
            {
                return mSavings;
            }
            set
            {
                mSavings = value;
            } }
        #endregion

        #region Constructor Functions
        /// <summary>
        /// default constructor
        /// </summary>
        public PlayerItem()
        {
            // The parameterless constructor is also what XmlSerializer calls before filling the
            // public properties during FromXML.
            Reset();
        }

        /// <summary>
        /// Create from values capable of reproducing the entire state of the item
        /// * This is the base function to all constructors
        /// </summary>
        /// <param name="aSide"></param>
        /// <param name="aBudget"></param>
        public PlayerItem(Utility.Side aSide, int aBudget, int aSavings)
        {
            Set(aSide, aBudget, aSavings);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="aItem"></param>
        public PlayerItem(PlayerItem aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Resets all member values to initial values as defined in the constructor
        /// </summary>
        public void Reset()
        {
            mSide = Utility.Side.UNKNOWN;
            mBudget = -1;
            mSavings = -1;
        }

        /// <summary>
        /// Update info from another item
        /// </summary>
        /// <param name="aSide"></param>
        /// <param name="aBudget"></param>
        public void Set(Utility.Side aSide, int aBudget, int aSavings)
        {
            mSide = aSide;
            mBudget = aBudget;
            mSavings = aSavings;
        }

        /// <summary>
        /// Update info from another item
        /// </summary>
        /// <param name="aFrom"></param>
        public void Set(PlayerItem aFrom)
        {
            // Reads the private fields of the other instance directly; a null aFrom throws, which
            // ReadFile relies on catching.
            mSide = aFrom.mSide;
            mBudget = aFrom.mBudget;
            mSavings = aFrom.mSavings;
        }
        #endregion

        #region Utility Functions
        public static string ToStringP(PlayerItem aValue)
        {
            // Lets callers log an item that may be null without checking it first.
            return aValue == null ? "null" : aValue.ToString();
        }

        public override string ToString()
        {
            return
                "mSide=" + mSide
                + ", mBudget=" + mBudget
                + ", mSavings=" + mSavings
                ;
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, s);
        }

        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Returns an empty string when the logger would drop this level, so no text is built
            // for disabled levels.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            System.Text.StringBuilder s = new System.Text.StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.REF)
            {   // refs add no newline
                s.Append(aIndent + aHeader + " " + ToString());
                return s.ToString();
            }

            // Non-REF depths produce a three-line block (header, values, end marker), each ending
            // in a newline; the depth value only appears in the header.
            s.AppendLine(aIndent + aHeader + " PlayerItem (" + aDepth + "):");
            s.AppendLine(aIndent + "    mSide=" + mSide
                + ", mBudget=" + mBudget
                + ", mSavings=" + mSavings
                );
            s.AppendLine(aIndent + "    End of PlayerItem");
            return s.ToString();
        }
        #endregion

        #region Unit Test helper functions
        public string ToXML()
        {
            try
            {
                // XmlSerializer writes the public read/write properties SideValue, BudgetValue and
                // SavingsValue; static members such as CLASS_NAME are not included.
                XmlSerializer ser = new XmlSerializer(typeof(PlayerItem));
                using (StringWriter stream = new IdLibrary.Utf8StringWriter())
                {
                    ser.Serialize(stream, this);
                    return stream.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // Any serialization failure is logged and rethrown wrapped, so callers see an
                // exception whose inner exception holds the cause.
                throw new Exception("ToXML", ex);
            }
        }
        /// <summary>
        /// Returns a new item and leaves this instance unchanged; a null or empty string yields
        /// null instead of throwing.
        /// </summary>
        public PlayerItem FromXML(string xml)
        {
            PlayerItem o = null;
            if (xml != null && xml.Length > 0)
            {
                // from: https://stackoverflow.com/questions/1127431/xmlserializer-giving-filenotfoundexception-at-constructor
                // from: http://stackoverflow.com/questions/2437657/how-to-deserialize-xml-document
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(PlayerItem));
                    // Malformed XML or a wrong root element throws here, and the catch below wraps
                    // it.
                    o = (PlayerItem)ser.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return o;
        }

        // from: http://www.dotnetperls.com/xmlserializer
        public bool WriteFile(string fileName)
        {
            // Exceptions from ToXML or file access are swallowed here and reported only as false,
            // logged at Info level.
            try
            {
                // Write to the file name
                using StreamWriter writer = new StreamWriter(fileName);
                // StreamWriter with a path overwrites any existing file rather than appending.
                writer.Write(ToXML());
                writer.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        public bool ReadFile(string fileName)
        {
            // Any failure, including an empty file (FromXML returns null and Set then throws), is
            // reported as false and leaves this item unchanged.
            try        // Make it loadable from xml
            {
                // Read from the given location
                using System.IO.StreamReader sr = new System.IO.StreamReader(fileName);

                // Write the entire file to the buffer
                string x = sr.ReadToEnd();
                sr.Close();

                // Now load the class from it
                PlayerItem loaded = FromXML(x);

                // retreive captured values...
                Set(loaded);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first failing stage: construction, logging, or the file round trip
        /// through testPlayer.xml in the working directory.
        /// </summary>
        public static bool Tester()
        {
            /* self test of functions (or cut and paste into another class function)
            */
            string testFile = "testPlayer.xml";

            logger.Info("");
            logger.Info("Tester:1:");

            PlayerItem fi1, fi2, fi3;
            try         // Self test constructors
            {   // Exercise the constructors
                fi1 = new PlayerItem();

                fi2 = BuildSample(1);

                // fi3 copies fi2 and then changes only its side, showing that the copy is
                // independent of the source.
                fi3 = new PlayerItem(fi2);
                fi3.SideValue = Utility.Side.SOVIET;
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }

            try     // Self test Show and Logit
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");

                logger.Info("");
                fi2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", IdLibrary.LogDocDepth.OVERVIEW);

                // secondline is the 'reference level' to first line
                fi3.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", IdLibrary.LogDocDepth.REF);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }

            try     // Read/Write tests
            {
                logger.Info("");
                if (!fi2.WriteFile(testFile))
                {
                    logger.Info("Tester: WriteFile(" + testFile + ") failed, returning false");
                    return false;
                }
                // fi1 was reset to UNKNOWN/-1/-1, so after a successful read it should log the
                // same values that fi2 wrote: UNKNOWN, 1, 1.
                if (!fi1.ReadFile(testFile))
                {
                    logger.Info("Tester: Read " + testFile + " failed, returning false");
                    return false;
                }
                // Show that the file read is the same as FF2
                fi1.Logit(LogLevel.Info, "", "Tester: Read " + testFile + ":", IdLibrary.LogDocDepth.OVERVIEW);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        }

        /// <summary>
        /// Samples 1 to 3 give sides UNKNOWN, OTHER and SOVIET, with budget and savings both equal
        /// to the sample number; any other value gives a reset item.
        /// </summary>
        public static PlayerItem BuildSample(int aValue)
        {
            PlayerItem p;
            logger.Info("BuildSample: aValue='" + aValue + "'");

            if (aValue == 1)
            {
                Utility.Side s = Utility.Side.UNKNOWN;
                int b = 1;
                int v = 1;
                p = new PlayerItem(s, b, v);
            }
            else if (aValue == 2)
            {
                Utility.Side s = Utility.Side.OTHER;
                int b = 2;
                int v = 2;
                p = new PlayerItem(s, b, v);
            }
            else if (aValue == 3)
            {
                Utility.Side s = Utility.Side.SOVIET;
                int b = 3;
                int v = 3;
                p = new PlayerItem(s, b, v);
            }
            else
            {
                p = new PlayerItem();
            }
            return p;
        }

        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mSide = WARSAWPACT");
            mSide = Utility.Side.WARSAWPACT;
            return true;
        }
        #endregion

        /// <summary>
        /// Recounts from zero on every call; for example, three spies of this side across all
        /// locations give a budget of 300, while spies of other sides add nothing.
        /// </summary>
        public void CreateBudget(LocationList aList)
        {
            mBudget = 0;
            foreach (Location loc in aList.Items)
            {
                foreach(SpyItem sp in loc.Spies)
                {
                    if (sp.SideValue == mSide)
                    {
                        mBudget += LEVEL1_SPY_COST;
                    }
                }
            }
        }
        /// <summary>
        /// A negative aCnt lowers the budget; there is no lower bound.
        /// </summary>
        public void AdjustBudget(int aCnt)
        {
            mBudget += aCnt;
        }

        /// <summary>
        /// Computes the same total that CreateBudget stores, but returns it without changing the
        /// budget.
        /// </summary>
        public int GetSpyCost(LocationList aList)
        {
            int cnt = 0;
            foreach (Location loc in aList.Items)
            {
                foreach(SpyItem sp in loc.Spies)
                {
                    if (sp.SideValue == mSide)
                    {
                        cnt += LEVEL1_SPY_COST;
                    }
                }
            }
            return cnt;
        }
        /// <summary>
        /// Returns true only when a spy was bought on this call.
        /// </summary>
        public bool UpkeepBuySpy(LocationList aList, EventList aEvents)
        {
            int cost = GetSpyCost(aList);
            int diff = mBudget - cost;
            // Only a strict surplus is banked. For example, budget 400 with cost 300 adds 100,
            // while budget 300 with cost 300, or any deficit, adds nothing and leaves savings
            // untouched.
            if (diff > 0)
            {
                mSavings += diff;
            }

            // 1 Spy is 100 per event, and |Budget| represents that
            // Nominally 1, 1300 provides for 13 spy buys, a big effect
            const int kSpyCost = 1300;
            // With a steady surplus of 100 per call, starting savings of 0 reach 1300 on the 13th
            // call.
            if (mSavings < kSpyCost)
            {   // Goal is not yet met
                return false;
            }

            // mTurn is base 0, but event annoucements are base 1
            int turn = Utility.Work.mTurn + 1;

            // buy the spy and add the new counts to the event for announcement
            mSavings -= kSpyCost;
            // Lowering the budget by one spy's cost shrinks the surplus banked on later calls by
            // 100, unless CreateBudget is called again.
            mBudget -= LEVEL1_SPY_COST;
            // An OTHER-side purchase still deducts savings and budget and returns true, but raises
            // no event.
            if (mSide != Utility.Side.OTHER)
            {
                // Only the political factions, not the 'other' faction
                logger.Info("UpkeepBuySpy: Add " + mSide + " Spy on turn " + turn);
                aEvents.AddRandomSpyEvent(aList, mSide, "replacement spy", turn);
            }
            return true;
        }
    }
}
