/*
 * Wraps either a spy or a location as one target, with a type tag recording which is set so
 * callers can read it back by name or by value.
 */
namespace ColdWarSpyLib
{
    public class TargetContainer
    {
        public enum TcType
        {
            SPY, LOCATION, NONE
        };

        /// <summary>
        /// Tells which of the two reference fields is meaningful; each constructor sets the other
        /// field to null.
        /// </summary>
        public TcType mType;
        public SpyItem mSpy;
        public Location mLocation;

        #region constructors
        public TargetContainer()
        {
            mSpy = null;
            mLocation = null;
            mType = TcType.NONE;
        }
        public TargetContainer(SpyItem aSpy)
        {
            mSpy = aSpy;
            mLocation = null;
            mType = TcType.SPY;
        }
        public TargetContainer(Location aLoc)
        {
            mSpy = null;
            mLocation = aLoc;
            mType = TcType.LOCATION;
        }
        #endregion

        /// <summary>
        /// Gives the spy's name value or the location's name, and falls back to "None" for the NONE
        /// type.
        /// </summary>
        public override string ToString()
        {
            switch ( mType )
            {
                case TcType.SPY:
                    return mSpy.NameValue;
                case TcType.LOCATION:
                    return mLocation.Name;
            }
            return "None";
        }

        /// <summary>
        /// Both out parameters are cleared first, so callers get at most one non-null value and can
        /// switch on the returned tag; for NONE both stay null.
        /// </summary>
        public TcType ReturnValue(out Location aLoc, out SpyItem aSpy)
        {
            aLoc = null;
            aSpy = null;
            switch( mType )
            {
                case TcType.SPY:
                    aSpy = mSpy;
                    break;
                case TcType.LOCATION:
                    aLoc = mLocation;
                    break;
            }
            return mType;
        }
    }
}
