/*
 * Holds one recorded game event (type, side, turn, completion flag, two string arguments, an int
 * argument, a spy, text and a parent event string) and turns it into log text or XML. The
 * constructors lead into Reset or one of the two Set overloads, and each Set builds a new SpyItem
 * from the given one instead of keeping its reference. ToXML and FromXML run XmlSerializer over
 * the public ...Value properties, and WriteFile and ReadFile wrap them with file I/O, turning any
 * exception into a false result. Tester and BuildSample exercise construction, logging and a
 * write-then-read round trip through a file.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using NLog;
using static WpfGameLib.IdLibrary;


namespace ColdWarSpyLib
{
    /// <summary>
    /// transactions with save turns and replay turns require record which will be rearranged during replay for fastest computer
    /// mimics ColdWarSpyEngine object and retains all the values with string conversion
    /// </summary>
	[Serializable()]
	public class EventItem
	{
        /// <summary>
        /// Members take the implicit int values 0 through 14 in declaration order, and UNKNOWN is
        /// what Reset assigns. XmlSerializer writes enum members by name.
        /// </summary>
        public enum EType : int { ADDSPY, ADDCONDITIONAL, ADDOBJECTIVE, EXPOSE_SPY, MOVE_OBJECTIVE, REMOVE_OBJECTIVE,
            DIAMOND, REPLACE_OTHER, SURGERY, DOUBLE_AGENT, PROMOTE_SPY, TRAIN_SPY, EVAL_MAJOR, EVAL_MINOR, UNKNOWN };
        private EType mEType;
        private Utility.Side mESide;
        private String mParentEvent;
        private bool mCompleted;
        private int mTurn;
        private String mStringArg1;
        private String mStringArg2;
        private int mIntArg2;
        private SpyItem mSpy;
        private String mText;

		/// <summary>
		/// One logger shared by every instance and by the static Tester and BuildSample.
		/// </summary>
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// typeof(...).ToString() yields the namespace-qualified name, here
        /// ColdWarSpyLib.EventItem.
        /// </summary>
        public static String CLASS_NAME = typeof(EventItem).ToString();
		
		//--------------------------------------------------------------------------
		// Instance Variable Getters/Setters

		public EType ETypeValue
		{
			get { return mEType; }
			set { mEType = value; }
		}

        public String ParentEventValue
        {
            get { return mParentEvent; }
            set { mParentEvent = value; }
        }

        public Utility.Side ESideValue
        {
            get { return mESide; }
            set { mESide = value; }
        }

		public bool CompletedValue
		{
			get { return mCompleted; }
			set { mCompleted = value; }
		}

		public int TurnValue
		{
			get { return mTurn; }
			set { mTurn = value; }
		}
				
		public String StringArg1Value
		{
			get { return mStringArg1; }
			set { mStringArg1 = value; }
		}

		public String StringArg2Value
		{
			get { return mStringArg2; }
			set { mStringArg2 = value; }
		}

		public int IntArg2Value
		{
			get { return mIntArg2; }
			set { mIntArg2 = value; }
		}

        /// <summary>
        /// Unlike both Set overloads, the setter keeps the caller's SpyItem reference as is, so
        /// later changes to that object show up here.
        /// </summary>
        public SpyItem SpyValue
        {
            get { return mSpy; }
            set { mSpy = value; }
        }

		public String TextValue
		{
			get { return mText; }
			set { mText = value; }
		}

		
		//--------------------------------------------------------------------------
		// Constructors ...

        public EventItem()
        {
            // XmlSerializer builds objects through this parameterless constructor and then assigns
            // the properties found in the XML, so any element missing from the XML keeps the Reset
            // default.
            Reset();
        }

        public EventItem(EType aEType, Utility.Side aESide, bool aCompleted, int aTurn, String aStringArg1, String aStringArg2,
                int aIntArg2, SpyItem aSpy, String aText, String aParentEvent)
		{
            Set(aEType, aESide, aCompleted, aTurn, aStringArg1, aStringArg2, aIntArg2, aSpy, aText, aParentEvent);
		}

		public EventItem (EventItem aItem)
		{
			Set (aItem);
		}

		//-------------------------------------------------------
		// Reset Methods ...
        
		public void Reset ()
		{
			// Reset defaults are -1 for the ints, "unused" for the strings and an empty parent.
			// mSpy gets a fresh SpyItem, so it is never null right after Reset.
			mEType = EType.UNKNOWN;
            mESide = Utility.Side.OTHER;
			mCompleted = false;
			mTurn = -1;
			mStringArg1 = "unused";
			mStringArg2 = "unused";
			mIntArg2 = -1;
			mSpy = new SpyItem();
			mText = "unused";
            mParentEvent = "";
        }

        public void Set(EType aEType, Utility.Side aESide, bool aCompleted, int aTurn, String aStringArg1, String aStringArg2,
                int aIntArg2, SpyItem aSpy, String aText, String aParentEvent)
        {
            mEType = aEType;
            mESide = aESide;
            mCompleted = aCompleted;
            mTurn = aTurn;
            mStringArg1 = aStringArg1;
            mStringArg2 = aStringArg2;
            mIntArg2 = aIntArg2;
            // A null spy stays null. Any other spy is replaced by a new SpyItem built from it, so
            // later changes to the caller's object do not reach this event.
            mSpy = aSpy != null ? new SpyItem(aSpy) : null;
            mText = aText;
            mParentEvent = aParentEvent;
        }

		public void Set (EventItem aFrom)
		{
			// A null aFrom throws NullReferenceException on this first access. ReadFile relies on
			// its catch to turn that into a false result.
			mEType = aFrom.mEType;
			mESide = aFrom.mESide;
			mCompleted = aFrom.mCompleted;
			mTurn = aFrom.mTurn;
			mStringArg1 = aFrom.mStringArg1;
			mStringArg2 = aFrom.mStringArg2;
			mIntArg2 = aFrom.mIntArg2;
			// Unlike the field-by-field overload, this always calls the SpyItem constructor with
			// whatever the source spy holds.
			mSpy = new SpyItem (aFrom.mSpy);
			mText = aFrom.mText;
            mParentEvent = aFrom.mParentEvent;
        }

		//--------------------------------------------------------------------------
		// toString methods ...

		public static String ToStringP ( EventItem aValue )
		{
			// Null-tolerant wrapper so log lines can print an event that may be missing.
			if ( aValue == null ) {
				return "null";
			}

			return aValue.ToString ();
		}

		public override String ToString()
		{
			// The spy and parent event are not part of this text.
			return "mEType=" + mEType + ", mESide=" + mESide + ", mCompleted=" + mCompleted.ToString() + ", mTurn=" + mTurn + ", mStringArg1='" + mStringArg1 + "', mStringArg2='" + mStringArg2
					+ "', mIntArg2=" + mIntArg2 + ", mText='" + mText + "'";
		}


		//--------------------------------------------------------------------------
		// Logit methods ...

		public void Logit ( LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth )
		{
			// The string is built first and then handed to NLog, which decides again whether the
			// level is written.
			String s = LogitDetailToString ( aLevel, aIndent, aHeader, aDepth );
			logger.Log ( aLevel, s );
		}


		public String LogitDetailToString ( LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth )
		{
			// When WithinLoggerLevel reports the level as outside the logger's range, no text is
			// built and the empty string is returned.
			if ( ! WpfGameLib.IdLibrary.WithinLoggerLevel ( logger, aLevel ) ) {
				return "";
			}

			StringBuilder s = new StringBuilder ();

			// TO_STRING depth gives a single line: indent, header, a space, then the ToString
			// text.
			if ( aDepth == WpfGameLib.IdLibrary.LogDocDepth.TO_STRING ) {
				s.Append ( aIndent + aHeader + " " + ToString () );
				return s.ToString ();
			}

			// Any other depth gives a multi-line block framed by a header and an end line. The
			// depth name is printed, but it does not change which fields are listed, and mIntArg2,
			// the spy and the parent are left out.
			s.AppendLine ( aIndent + aHeader + " EventItem (" + aDepth + "):" );
            s.AppendLine(aIndent + "    mEType=" + mEType + ", mESide=" + mESide + ", mCompleted=" + mCompleted.ToString());
            s.AppendLine(aIndent + "    mTurn=" + mTurn + ", mStringArg1='" + mStringArg1 + "', mStringArg2='" + mStringArg2 + "', mText='" + mText + "'");
			s.AppendLine ( aIndent + "    End of EventItem" );

			return s.ToString ();
		}


        //--------------------------------------------------------------------------
        // XML File methods 
        
        public String ToXML()
        {
            try
            {
                // Serialization covers the public read/write properties, so each ...Value property
                // becomes an element.
                XmlSerializer x = new XmlSerializer(typeof(EventItem));

                using (StringWriter writer = new Utf8StringWriter())
                {
                    x.Serialize(writer, this);
                    // The text is taken before the using block disposes the writer.
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The exception is logged and then rethrown wrapped, so callers such as WriteFile
                // still see the failure.
                throw new Exception("ToXML", ex);
            }
        }


        /// <summary>
        /// This does not change the current instance. It returns a new object, or null when xml is
        /// null or empty.
        /// </summary>
        public EventItem FromXML(String xml)
        {
            EventItem lObject = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer x = new XmlSerializer(typeof(EventItem));
                    // A malformed document throws, which is logged and rethrown wrapped as
                    // "FromXML".
                    lObject = (EventItem)x.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return lObject;
        }


        /// <summary>
        /// StreamWriter with only a path creates the file or overwrites an existing one. Any
        /// failure, in ToXML or in file access, is logged at Info level and reported as false.
        /// </summary>
        public bool WriteFile(String fileName)
        {
            try
            {
                using StreamWriter writer = new StreamWriter(fileName);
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


        public bool ReadFile(String fileName)
        {
            try
            {
                using StreamReader reader = new StreamReader(fileName);
                // The whole file is read as one XML document.
                String xml = reader.ReadToEnd();
                reader.Close();

                // An empty file makes FromXML return null, so Set throws and the catch returns
                // false. When this succeeds, Set copies the parsed values into this instance field
                // by field.
                EventItem lObject = FromXML(xml);
                Set(lObject);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }


        //--------------------------------------------------------------------------
        // Tester methods ...

        public static bool Tester()
        {
            // The path is relative, so the file lands in the process's current working directory.
            String cFILE1 = "testEvent.xml";

            logger.Info("");
            logger.Info("Tester:1:");

            EventItem item1;
            EventItem item2;
            EventItem item3;
            try
            {
                item1 = new EventItem();
                item2 = BuildSample(1);
                item3 = new EventItem(item2);
                // Changing the copy's type shows that the copy constructor does not tie item3 back
                // to item2.
                item3.ETypeValue = EType.ADDOBJECTIVE;
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Constructor test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(item2) + "]");
                logger.Info("");

                // Both Logit paths are run: the multi-line block for item2 and the one-line
                // TO_STRING form, with indent, for item3.
                item2.Logit(LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.EVENT_ITEM);
                item3.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.TO_STRING);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Logit test got ex: " + ex);
                return false;
            }

            try
            {
                logger.Info("");
                if (!item2.WriteFile(cFILE1))
                {
                    logger.Info("Tester: WriteFile(" + cFILE1 + ") failed, returning false");
                    return false;
                }
                
                // item1 starts from Reset defaults, so after a successful read the logged values
                // come from the file written out of item2.
                if (!item1.ReadFile(cFILE1))
                {
                    logger.Info("Tester: Read " + cFILE1 + " failed, returning false");
                    return false;
                }
                item1.Logit(LogLevel.Info, "", "Tester: Read " + cFILE1 + ":", LogDocDepth.EVENT_ITEM);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + ex);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        }


        public static EventItem BuildSample ( int aValue )
        {
            logger.Info ( "BuildSample: aValue='" + aValue + "'" );

            // Values shared by every sample: type ADDOBJECTIVE, turn 1, IntArg2 2, empty
            // StringArg2 and parent, and a default SpyItem.
            EType lType = EType.ADDOBJECTIVE;
            Utility.Side lSide;
            bool lCompleted;
            int lTurn = 1;
            String lStringArg1;
            String lStringArg2 = "";
            int lIntArg2 = 2;
            String lText;
            String lParent = "";
            EventItem lItem;
            SpyItem lSpy = new SpyItem();

            // aValue selects side, completion and text. For example, 2 gives NATO, not completed,
            // with StringArg1 and text both "bbb".
            if ( aValue == 1 )
            {
                lSide = Utility.Side.US;
                lCompleted = true;
                lStringArg1 = "aaa";
                lText = "aaa";
                lItem = new EventItem(lType, lSide, lCompleted, lTurn, lStringArg1, lStringArg2, lIntArg2, lSpy, lText, lParent);
            }
            else if ( aValue == 2 )
            {
                lSide = Utility.Side.NATO;
                lCompleted = false;
                lStringArg1 = "bbb";
                lText = "bbb";
                lItem = new EventItem(lType, lSide, lCompleted, lTurn, lStringArg1, lStringArg2, lIntArg2, lSpy, lText, lParent);
             }
            else if ( aValue == 3 )
            {
                lSide = Utility.Side.SOVIET;
                lCompleted = false;
                lStringArg1 = "ccc";
                lText = "ccc";
                lItem = new EventItem(lType, lSide, lCompleted, lTurn, lStringArg1, lStringArg2, lIntArg2, lSpy, lText, lParent);
            }
            else
            {
                // Any value other than 1, 2 or 3 gives a Reset-default event.
                lItem = new EventItem ();
            }
            return lItem;
        }


        public bool UpdateSample ()
        {
            logger.Info ( "UpdateSample:1: mEType = UNKNOWN" );
            // Only the type changes, to UNKNOWN, and the method returns true on every call.
            mEType = EType.UNKNOWN;
            return true;
        }
    }
}
