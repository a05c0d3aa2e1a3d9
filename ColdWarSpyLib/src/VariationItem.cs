using System;

using System.IO;

using System.Xml.Serialization;
using System.Text;

using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace ColdWarSpyLib
{
    /// <summary>
    /// Representation of a spy competition variation answer. A player's response
    /// to a variation question. The VType... enumeration describes what can be
    /// entered by the player for an answer. If the mTbd is not "", then a
    /// player may enter a number, a name, a location, etc within the text box.
    ///
    /// mType - Which variation of response is being submitted.
    ///       Type has the following enumeration in which the type will help
    ///       select which screen to use in the UI.
    /// mTbd - to be defined.
    ///
    /// [Serializable] makes class serializable.
    ///
    /// Public methods are:
    ///
    /// 1) Reset() resets all item instances variables
    /// 2) Set(from):  Copies values from 'from' into 'this'
    /// 3) ToString():  Returns a string containing all instance variables.
    /// 4) Logit(aLevel, aIndent, aHeader, aDepth):  Displays various levels of
    ///       documentation.
    /// 5) ToXML() - Serializes the instance
    /// 6) From XML - Reinstantiates an instance from valid serialized data.
    /// 7) WriteFile - Writes serialized data to a file.
    /// 8) ReadFile - Reads serialized data from a file
    /// 9) Tester() - Part of JUnit testing
    /// 10) BuildSample(int aValue) - Used as JUnit testing for loading and saving
    /// 11) UpdateSample() - Used for updated a part of a sample.
    ///
    /// Notes:
    /// 1) Any reference to any other class may cause significant
    ///    serialization overhead including vast amounts of memory, and CPU
    ///    time.
    /// 2) Default constructor is required for serialization.
    /// 3) Static variables are not preserved as they represent shared variables across all
    ///    instantiation of the class.
    ///
    /// Updated: 2021-05-19
    /// </summary>
    [Serializable]
    public class VariationItem
    {
        /// <value>
        ///      Property: The string containing the VariationItem class name.
        /// </value>
        public static string CLASS_NAME = typeof( VariationItem ).ToString();

        /// <value>
        ///      Property: The object containing logging information.
        /// </value>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XmlSerializer stores these members by name, so renaming one breaks saved files.
        /// Reordering them changes their numbers, which the UpdateSample log depends on:
        /// NO_LOCATION_OWNER is 2.
        /// </summary>
        public enum VType
        {
            NO_SPY_HIDE,
            NO_SPY_UNIDENTIFIED,
            NO_LOCATION_OWNER,
            TURN10,
            TURN15,
            TURN20,
            TURN25,
            NONE
        };

        private VType mType; // Type of response being submitted            
        private string mTbd; // Input to be defined        

        /// <value>
        ///      Property: The member state mType. (Java style getter/setter)
        /// </value>
        public VType TypeValue
        {
            // XmlSerializer reads and writes this public property rather than the private field,
            // so its name is the XML element name. Renaming it leaves older files loading with the
            // Reset default of NONE.
            get { return this.mType; }
            set { this.mType = value; }
        }

        /// <value>
        ///      Property: The member state mTbd. (Java style getter/setter)
        /// </value>
        public string TbdValue
        {
            // Same rule as TypeValue: renaming this property breaks saved files. A null value is
            // left out of the XML, so after loading it comes back as the Reset default of ""
            // rather than null.
            get { return this.mTbd; }
            set { this.mTbd = value; }
        }

        /// <summary>
        /// Constructor for VariationItem class
        /// </summary>
        public VariationItem()
        {
            // XmlSerializer needs this parameterless constructor. Any element missing from the XML
            // keeps the values Reset gives here.
            Reset();
        }

        /// <summary>
        /// Parameterized constructor for the VariationItem class
        /// </summary>
        /// <param name="aType">The type of response</param>
        /// <param name="aTbd">The response</param>          
        public VariationItem( VType aType, string aTbd )
        {
            Set( aType, aTbd );
        }

        // 2nd constructor
        public VariationItem( VType aType )        
        {
            // Starts with empty text rather than null, which matches Reset.
            Set( aType, "" );
        }

        /// <summary>
        /// Copy constructor for VariationItem
        /// </summary>
        /// <param name="aItem">From  VariationItem</param>
        public VariationItem( VariationItem aItem )
        {
            Set( aItem );
        }

        /// <summary>
        /// Resets the items instance variables.
        /// </summary>
        public void Reset()
        {
            mType = VType.NONE;
            mTbd = "";
        }

        /// <summary>
        /// Sets mType to the incoming aType and 
        /// mTbd to the incoming aTbd.
        /// </summary>
        /// <param name="aType">The type of response</param>        
        /// <param name="aTbd">The response</param>        
        public void Set( VType aType, string aTbd )
        {
            mType = aType;
            // aTbd may be null. ToString then shows mTbd='' and XML output leaves the element out.
            mTbd = aTbd;
        } // Set strings   

        /// <summary>
        /// Copies from the incoming item into 'this'
        /// </summary>
        /// <param name="aFrom">The item being copied</param>
        public void Set( VariationItem aFrom )               
        {
            // A null aFrom throws here. mTbd is shared with aFrom, which is harmless because
            // strings are immutable.
            mType = aFrom.mType;
            mTbd = aFrom.mTbd;
        } // Set class


        /// <summary>
        /// Converting any object (not just this class) to a string. Using
        /// "null" if it is null. Otherwise uses the object's ToString().        
        /// </summary>
        /// <param name="aValue">The value being displayed as a string.</param>
        public static string ToStringP( VariationItem aValue )
        {
            if ( aValue == null )
            {
                // A null item is shown as the literal text "null", so callers can log values that
                // may be missing.
                return "null";
            }

            return aValue.ToString();
        } // ToStringP()   

        /// <summary>
        /// Converts the state of the VariationItem class into a single
        /// string which can contain line separators.
        /// </summary>
        public override string ToString()
        {
            return
                "mType=" + mType + ", " +
                "mTbd='" + mTbd + "'";
        } // ToString()

        /// <summary>
        /// Logs the state of the VariationItem class with the  
        /// log level, indent, and given header.
        /// </summary>        
        /// <param name="aDepth">The amount of depth for logging</param>  
        /// <param name="aLevel">The level which the log will use for filtering</param>      
        public void Logit( LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth )
        {
            string s = LogitDetailToString( aLevel, aIndent, aHeader, aDepth );

            logger.Log( aLevel, s );
        } // Logit()

        /// <summary>
        /// Logit a Detailed Document
        /// 
        /// Returns the contents a string containing documentation to the
        /// log.  If the field width for any of the classes isn't wide enough
        /// the detailed document will be garbled.
        /// </summary>  
        /// <param name="aLevel">The level which the log will use for filtering</param>      
        /// <param name="aIndent">The amount of indentation for the log.</param>  
        /// <param name="aDepth">The amount of depth for logging</param>  
        public string LogitDetailToString( LogLevel aLevel, string aIndent, string aHeader, LogDocDepth aDepth )
        {
            // When the level is filtered out, nothing is built and "". Logit then passes that
            // empty string at the same disabled level, so nothing is output.
            if ( !IdLibrary.WithinLoggerLevel( logger, aLevel ) )
            {
                return "";
            }

            StringBuilder s = new StringBuilder();

            if ( aDepth == LogDocDepth.RAW )
            {
                // RAW gives one line with no trailing line break. The other depths each give three
                // lines, and each line ends with a line break.
                s.Append( aIndent + aHeader + " " + ToString() );

                return s.ToString();
            }

            s.AppendLine( aIndent + aHeader + " VariationItem (" + aDepth + "):" );
            s.AppendLine( aIndent + "    mType=" + mType + ", " + "mTbd='" + mTbd + "'" );
            s.AppendLine( aIndent + "    End of VariationItem" );

            return s.ToString();
        } // LogitDetailToString()

        /// <summary>
        /// Converts the state of the instance into a serialized string.  This
        /// serialized string can be used to create clone in memory or saved to
        /// a file.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer XS = new XmlSerializer( typeof( VariationItem ) );                

                // A plain StringWriter doesn't write text as a UTF-8 encoded string,
                // so a UTF-8 string writer is used.

                // See https://stackoverflow.com/questions/19258781/dealing-with-example-4byte-encodingeuc-kr-code-page-949

                using ( StringWriter writer = new IdLibrary.Utf8StringWriter() )
                {
                    XS.Serialize( writer, this );
                    return writer.ToString();
                }
            }
            catch ( Exception e )
            {
                logger.Error( "ToXML: Exception '" + e + "'" );
                // The exception is wrapped, so callers must look at InnerException to find the
                // serializer error.
                throw new Exception( "ToXML", e );
            }
        }//ToXML()

        /// <summary>
        /// Converts XML to the properly instantiated instance.
        /// </summary>
        /// <param name="xml">
        /// Serialized data.
        /// </param>
        /// <return>Returns a reference for an instance containing contents
        /// from a file.</return> 
        public VariationItem FromXML( string xml )
        {
            // This never changes 'this'. It returns a new instance, or null for null or empty
            // input.
            VariationItem t = null;

            if ( xml != null && xml.Length > 0 )
            {
                try
                {
                    XmlSerializer xSerialiser = new XmlSerializer( typeof( VariationItem ) );
                    t = (VariationItem) xSerialiser.Deserialize( new StringReader( xml ) );
                }
                catch ( Exception e )
                {
                    logger.Error( "FromXML: Got exception '" + e + "'" );
                    throw new Exception( "FromXML", e );
                }
            }

            return t;
        } // FromXML()                

        /// <summary>
        /// Writes the serialized state of the instance to a file.
        /// </summary>
        /// <param name="fileName">
        /// The name of the text file containing the XML.
        /// </param>
        /// <returns>True if it was successful, false if it failed.</returns>
        public bool WriteFile( string fileName )
        {
            try
            {
                // StreamWriter(fileName) creates the file or overwrites an existing one and writes
                // UTF-8, which matches the encoding the UTF-8 string writer declares in the XML.
                using StreamWriter writer = new StreamWriter( fileName );

                writer.Write( ToXML() );
                writer.Close();
            }
            catch ( Exception e )
            {
                logger.Info( "WriteFile: Got exception '" + e + "'" );

                return false;
            }

            return true;
        }// WriteFile()

        /// <summary>
        /// Reads a the serialized state of the instance from a file and
        /// resets it values to the contents of the file.
        /// </summary>
        /// <param name="fileName">
        /// The name of the text file containing the XML.
        /// </param>
        /// <returns>True if it was successful, false if it failed.</returns>
        public bool ReadFile( string fileName )
        {
            try
            {
                using StreamReader reader = new StreamReader( fileName );
                string str = reader.ReadToEnd();

                reader.Close();

                // An empty file makes FromXML return null. Set then throws, and the catch returns
                // false with this instance unchanged.
                VariationItem temp = FromXML( str );

                // Both fields are copied only after the whole file has parsed, so a failure never
                // leaves this half updated. Callers that hold this instance see the new values.
                Set( temp );
            }
            catch ( Exception e )
            {
                // Read and parse failures are logged at Info, not Error, and are reported only
                // through the false return value.
                logger.Info( "ReadFile: Got exception '" + e + "'" );

                return false;
            }

            return true;
        } // ReadFile()

        /// <summary>
        /// The JUnit test method.
        /// </summary>
        public static bool Tester()
        {
            // This is a relative path, so the file is written to the current working directory and
            // overwrites any earlier run.
            string fileName = "testVariation.xml";

            logger.Info( "" );
            logger.Info( "Tester:1:" );

            VariationItem testItem, fi2, fi3;

            try
            {
                testItem = new VariationItem();
                fi2 = BuildSample( 1 );

                fi3 = new VariationItem( fi2 );
                fi3.TypeValue = VType.NO_LOCATION_OWNER;
            }
            catch ( Exception e )
            {
                logger.Error( "Tester: Constructor test got ex: " + e );

                return false;
            }

            try
            {
                logger.Info( "Tester: ToStringP(fi2)=[" + ToStringP( fi2 ) + "]" );
                logger.Info( "" );

                fi2.Logit( LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.SHORT );
                fi3.Logit( LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.RAW );
            }
            catch ( Exception e )
            {
                logger.Error( "Tester: Logit test got ex: " + e );

                return false;
            }

            try
            {
                logger.Info( "" );

                // Test both write from file and read from file.
                if ( !fi2.WriteFile( fileName ) )
                {
                    logger.Info( "Tester: WriteFile(" + fileName + ") failed, returning false" );

                    return false;
                }

                // The test passes when both file calls return true. The loaded contents are only
                // logged, not compared with fi2.
                if ( !testItem.ReadFile( fileName ) )
                {
                    logger.Info( "Tester: Read " + fileName + " failed, returning false" );

                    return false;
                }

                testItem.Logit( LogLevel.Info, "", "Tester: Read " + fileName + ":", LogDocDepth.SHORT );
            }
            catch ( Exception e )
            {
                logger.Error( "Tester: Read/Write test got ex: " + e );

                return false;
            }

            logger.Info( "Tester: tests completed successfully" );

            return true;
        } // Tester()

        /// <summary>
        /// Testing method
        /// </summary>
        /// <param name="aValue">
        /// Used as initial values for the Info items or UpdateSample().
        /// </param>        
        public static VariationItem BuildSample( int aValue )
        {
            VariationItem info;

            logger.Info( "BuildSample: aValue='" + aValue + "'" );

            // The content of the 3 samples must be different or we couldn't
            // tell if they were loaded correctly.
            if ( aValue == 1 )
            {
                VType varType = VType.NO_LOCATION_OWNER;
                string tbd = "aaa";

                info = new VariationItem( varType, tbd );
            }
            else if ( aValue == 2 )
            {
                VType varType = VType.NO_SPY_HIDE;
                string tbd = "bbb";

                info = new VariationItem( varType, tbd );
            }
            else if ( aValue == 3 )
            {
                VType varType = VType.NONE;
                string tbd = "ccc";

                info = new VariationItem( varType, tbd );
            }
            else
            {
                // Any value other than 1, 2 or 3 gives a default item (NONE, "").
                info = new VariationItem();
            } // else - undefined

            return info;
        } // BuildSample()

        /// <summary>
        /// Part of JUnit testing for save/restore.
        /// </summary>        
        public bool UpdateSample()
        {
            logger.Info( "UpdateSample:1: mType = 2" );

            // NO_LOCATION_OWNER is 2, which matches the logged "mType = 2". mTbd is left as it is.
            mType = VType.NO_LOCATION_OWNER;

            // This always returns true.
            return true;
        } // UpdateSample()
    } // VariationItem
} // ColdWarSpyLib
