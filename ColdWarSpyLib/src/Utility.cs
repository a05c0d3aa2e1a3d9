/*
 * Shared static state and helpers for the spy game. On first use of the class, the static
 * constructor loads the figure list, registers the named sounds and builds two sprite sheets. Side
 * and faction helpers map the four playable sides to enemies, allies, factions and brushes, and
 * any other value falls back to OTHER or gray. Hit-testing helpers walk a canvas's Rectangle
 * children to find the one under a point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows;

using WpfGameLib;
using System.Windows.Media;

using NLog;
using CommonLib;
using System.Security.Cryptography;

namespace ColdWarSpyLib
	{
	public static class Utility
		{
		public const string PackImagesPath = "pack://application:,,,/images";

		public enum Faction { DEMOCRACY, COMMUNIST, OTHER, UNKNOWN };
		public enum Side { US, NATO, SOVIET, WARSAWPACT, OTHER, UNKNOWN };
		/// <summary>
		/// Canvas Z order: team backgrounds are lowest, bulls and locations share level 2, and
		/// spies draw on top.
		/// </summary>
		public const int TeamBackZLevel = 1;
		public const int BullZLevel = 2;
		public const int LocationZLevel = 2;
		public const int SpyZLevel = 3;

		/// <summary>
		/// Sound keys that the static constructor pairs with wave files under Sounds/ in
		/// SoundManager.
		/// </summary>
		public const string SOUND_SIREN = "sirenlow";
		public const string SOUND_SNEAK = "sneak2";
		public const string SOUND_SHOT = "shot";
		public const string SOUND_EEK = "eek";
		public const string SOUND_EXPL = "expl";
		public const string SOUND_KISS = "kiss";
		public const string SOUND_YEAH = "yeah";
		public const string SOUND_AROUND = "sneaksaround";
		public const string SOUND_TITLE = "shortsemper-fidelis";

		private static Logger logger = LogManager.GetCurrentClassLogger();

		public static readonly System.Drawing.Brush HeaderBrush = System.Drawing.Brushes.Blue;
		public static readonly System.Drawing.Brush UnhappyBrush = System.Drawing.Brushes.DarkRed;
		public static readonly System.Drawing.Brush WarnBrush = System.Drawing.Brushes.Gold;
		public static Random rnd = new Random();
		public static SoundManagerList SoundManager;
		public static bool IgnoreEvents = false;

		public static WorkingValues Work;

		public static SpriteAnimatedSequenceImage mEAnimation = null;

		public enum TriState { FAIL = -1, UNDECIDED = 0, SUCCESS = 1 };


		public enum WaitState { PREGAME, ENDGAMELIST, ENDGAME, RESET_MAIN_SCREEN, STARTGAME, TELEPORT_SPIES, TELEPORTSPYLIST, END_TURN, START_TURN, END_CHECKS, UNKNOWN };
		public static WaitState mState;

		public static SpriteAnimatedSequenceImage mGlowImages = null;
		public static SpriteAnimatedSequenceImage mCrater1Img = null;
		public static SpriteAnimatedSequenceImage mGlowAnimation = null;
		public static SpriteAnimatedSequenceImage mWave1Images = null;
		public static SpriteAnimatedSequenceImage mWave1Img = null;
		public static SpriteAnimatedSequenceImage mWave1Animation = null;
		public static FigureList Figures;

		static Utility()
			{
			try
				{
				Work = new WorkingValues();
				Figures = new FigureList();
				// If the figure list can't be read, the error is shown and the constructor stops,
				// so SoundManager and the sprite sheets stay null.
				if( !Figures.ReadFile( "FigureList.xml" ) )
					{
					ResultBox.ShowError( "Can't read FigureList.xml" );
					return;
					}

				SoundManager = new SoundManagerList();
				List<string> strs;
				if( !SoundManager.AddSoundPlayerList( new List<SoundPair>
					{
					new SoundPair( SOUND_SIREN, "Sounds/sirenlow.wav" ),
					new SoundPair( SOUND_SNEAK, "Sounds/sneak2.wav" ),
					new SoundPair( SOUND_EEK, "Sounds/eek.wav" ),
					new SoundPair( SOUND_SHOT, "Sounds/shot.wav" ),
					new SoundPair( SOUND_EXPL, "Sounds/explshort.wav" ),
					new SoundPair( SOUND_KISS, "Sounds/kiss.wav" ),
					new SoundPair( SOUND_YEAH, "Sounds/yeah.wav" ),
					new SoundPair( SOUND_AROUND, "Sounds/sneaksaround.wav" ),
					new SoundPair( SOUND_TITLE, "Sounds/shortsemper-fidelis.wav" ),
					}, out strs ) )
					{
					// On failure, a heading and a blank line are put before the collected
					// messages, and they are shown together.
					strs.Insert( 0, "" );
					strs.Insert( 0, "AddSoundPlayerList got errs: " );
					ResultBox.ShowError( strs );
					}

				mGlowImages = new SpriteAnimatedSequenceImage( "Images/craterSheet.png", "Images/crater1a.png", "crater",
					numberPerSide: 4, frames: 8, duration: new TimeSpan( 0, 0, 0, 4 ), pauseMSBetween: 100, repeatForever: -1, backAndForth: true );
				mWave1Images = new SpriteAnimatedSequenceImage( "Images/waveSheet.png", "Images/wave1.png", "wave",
					numberPerSide: 4, frames: 4, duration: new TimeSpan( 0, 0, 0, 4 ), pauseMSBetween: 100, repeatForever: -1, backAndForth: false );
				}
			catch(Exception ex)
				{
				// Any exception during setup is shown rather than rethrown, so the type still
				// initializes with whatever was built.
				ResultBox.ShowError( "Utility: got ex: " + ex );
				}
			}

		static System.Security.Cryptography.RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
		/// <summary>
		/// Returns 0..aMax-1 by reading four cryptographic random bytes as an unsigned int and
		/// taking it modulo aMax. An aMax below 1 returns 0.
		/// </summary>
		public static int SecureRnd( int aMax )
			{
			if( aMax < 1 )
				return 0;
			var byteArray = new byte[4];
			provider.GetBytes( byteArray );
			return (int)( BitConverter.ToUInt32( byteArray, 0 ) % aMax );
			}

		/// <summary>
		/// Cuts long text to exactly aLen characters ending in an ellipsis: a 60-character string
		/// with aLen 50 keeps its first 47 characters plus "...". Null gives "&lt;null&gt;".
		/// </summary>
		public static string ShortString( string aValue, int aLen = 50 )
			{
			if( aValue == null ) return "<null>";
			if( aValue.Length <= aLen )
				return aValue;
			return aValue.Substring( 0, aLen - 3 ) + "...";
			}

		/// <summary>
		/// Keeps the tail instead: for length 60 and aLen 50, Substring(13, 47) takes the last 47
		/// characters after a leading "...".
		/// </summary>
		public static string ShortEndString( string aValue, int aLen = 50 )
			{
			if( aValue == null ) return "<null>";
			if( aValue.Length <= aLen )
				return aValue;
			return "..." + aValue.Substring( aValue.Length - aLen + 3, aLen - 3 );
			}

		/// <summary>
		/// TRAVEL and NONE get their own wording; any other mission prints its enum name, then the
		/// target.
		/// </summary>
		public static string ToMissionString( SpyItem.MissionType aMission, string aTarget )
			{
			if( aMission == SpyItem.MissionType.TRAVEL )
				return "Travel to " + aTarget;
			if( aMission == SpyItem.MissionType.NONE )
				return "None";
			return aMission + " " + aTarget;
			}

		public static Faction GetEnemyFaction( Faction ourFac )
			{
			if( ourFac == Faction.DEMOCRACY ) return Faction.COMMUNIST;
			if( ourFac == Faction.COMMUNIST ) return Faction.DEMOCRACY;
			// OTHER and UNKNOWN both map to OTHER.
			return Faction.OTHER;
			}

		/// <summary>
		/// US and SOVIET oppose each other, as do NATO and WARSAWPACT; any other side yields OTHER.
		/// </summary>
		public static Side GetEnemySide( Side ourSide )
			{
			switch(ourSide)
				{
				case Side.NATO:
					return Side.WARSAWPACT;
				case Side.US:
					return Side.SOVIET;
				case Side.WARSAWPACT:
					return Side.NATO;
				case Side.SOVIET:
					return Side.US;
				}
			return Side.OTHER;
			}

		public static Faction SideToFaction( Side aSide )
			{
			switch(aSide)
				{
				case Side.NATO: return Faction.DEMOCRACY;
				case Side.US: return Faction.DEMOCRACY;
				case Side.WARSAWPACT: return Faction.COMMUNIST;
				case Side.SOVIET: return Faction.COMMUNIST;
				}
			return Faction.OTHER;
			}

		/// <summary>
		/// Pairs each superpower with its bloc: US with NATO, and SOVIET with WARSAWPACT.
		/// </summary>
		public static Side SideToAlliedSide( Side aSide )
			{
			switch(aSide)
				{
				case Side.NATO: return Side.US;
				case Side.US: return Side.NATO;
				case Side.WARSAWPACT: return Side.SOVIET;
				case Side.SOVIET: return Side.WARSAWPACT;
				}
			return Side.OTHER;
			}

		public static bool IsPointInTriangle( System.Windows.Point aTri1, System.Windows.Point aTri2, System.Windows.Point aTri3, System.Windows.Point aMousePt )
			{
			return IsPointInTriangle( aTri1.X, aTri1.Y, aTri2.X, aTri2.Y, aTri3.X, aTri3.Y, aMousePt.X, aMousePt.Y );
			}
		/// <summary>
		/// Barycentric test: s is the triangle's signed-area determinant, t and u are the point's
		/// weights for the first two corners, and v is the rest. The point is inside, edges
		/// included, when all three weights lie in 0..1. A zero-area triangle makes s zero, and the
		/// resulting infinite or NaN weights fail the range checks, so it returns false.
		/// </summary>
		public static bool IsPointInTriangle( double aTriX1, double aTriY1, double aTriX2, double aTriY2, double aTriX3, double aTriY3, double aPtX, double aPtY )
			{
			/* Compute vectors        */
			double s = (aTriY2 - aTriY3) * (aTriX1 - aTriX3) + (aTriX3 - aTriX2) * (aTriY1 - aTriY3);
			double t = ((aTriY2 - aTriY3) * (aPtX - aTriX3) + (aTriX3 - aTriX2) * (aPtY - aTriY3)) / s;
			double u = ((aTriY3 - aTriY1) * (aPtX - aTriX3) + (aTriX1 - aTriX3) * (aPtY - aTriY3)) / s;
			double v = 1 - t - u;
			return 0 <= t && t <= 1 && 0 <= u && u <= 1 && 0 <= v && v <= 1;
			}


		public static IEnumerable<T> GetValues<T>()
			{
			// Enum.GetValues returns an array of the enum's own type, so the cast to T[] works
			// when T is an enum.
			return (T[])Enum.GetValues( typeof( T ) );
			}

		public static Brush GetSideBrush( Side aSide )
			{
			switch(aSide)
				{
				case Side.US: return Brushes.Green;
				case Side.NATO: return Brushes.Blue;
				case Side.SOVIET: return Brushes.Red;
				case Side.WARSAWPACT: return Brushes.Purple;
				}
			return Brushes.Gray;
			}

		/// <summary>
		/// Extension usable on any comparable value: a value below min returns min, and a value
		/// above max returns max.
		/// </summary>
		public static T Clamp<T>( this T val, T min, T max ) where T : IComparable<T>
			{
			if( val.CompareTo( min ) < 0 ) return min;
			else if( val.CompareTo( max ) > 0 ) return max;
			else return val;
			}

		/// <summary>
		/// Picks 0..aCount-1 by drawing from aCount*100 values and dividing by 100: for aCount 3, a
		/// draw of 0..299 gives 0, 1 or 2.
		/// </summary>
		public static int RollExpanded( int aCount )
			{
			int i = rnd.Next( aCount * 100 );
			return (i / 100).Clamp( 0, aCount - 1 );
			}

		public static string SpaceToUnderscore( string aVal ) { return aVal.Replace( ' ', '_' ).Replace( '-', '_' ); }

		/// <summary>
		/// Collects every rectangle hit and returns the one with the smallest area. It returns null
		/// when nothing is hit or when an exception is logged.
		/// </summary>
		public static Rectangle GetRectangleAtMousePosition( RectCanvas aCanvas, Point aPt )
			{
			try
				{
				List<Rect> rects = new List<Rect>();
				List<Rectangle> rectagons = new List<Rectangle>();
				foreach(UIElement obj in aCanvas.Children)
					{
					var rect = obj as Rectangle;
					if( rect == null ) continue;
					// The background and commence rectangles never count as hits.
					if( rect.Name == "background" ) continue;
					if( rect.Name.StartsWith( "commence" ) ) continue;

					double x, y;
					RectCanvas.GetPosition( rect, out x, out y );
					// Team rectangles are tested against their slanted shape, but their full
					// bounds are kept for the area comparison.
					if( rect.Name.StartsWith( "team" ) )
						{
						if(FieldTeam.IsPointInSlantBox( aCanvas, rect, aPt))
							{
							rects.Add( new Rect( x, y, rect.Width, rect.Height ) );
							rectagons.Add( rect );
							}
						continue;
						}
					Rect rectangle;
					// Spy rectangles use an inset hit box: a 200x100 rectangle at (10,20) is hit
					// only within a 125x90 box starting at (45,20).
					if(rect.Name.StartsWith("fspy"))
						rectangle = new Rect( x + 35, y, rect.Width - 75, rect.Height - 10 );
					else
						rectangle = new Rect( x, y, rect.Width, rect.Height );
					bool isInside = rectangle.Contains( aPt );
					if( isInside )
						{
						rects.Add( rectangle );
						rectagons.Add( rect );
						}
					}

				// Areas of 10000000 or more are never chosen, and on equal areas the earlier child
				// in Children order is kept.
				int smallest = 10000000;
				Rectangle retVal = null;
				for(int i = 0; i < rects.Count; i++)
					{
					var r = rects[i];
					double area = r.Width * r.Height;
					if( area < smallest )
						{
						smallest = (int)area;
						retVal = rectagons[i];
						}
					}
				return retVal;
				}
			catch(Exception ex)
				{
				logger.Error( "GetRectangleAtMousePosition: got ex: " + ex );
				return null;
				}
			}

		/// <summary>
		/// Returns the first child in Children order whose plain bounds contain the point, skipping
		/// names that start with any excluded prefix. No area comparison or special spy and team
		/// shapes apply here.
		/// </summary>
		public static Rectangle GetRectangleAtMousePosition( RectCanvas aCanvas, Point aPt, List<string> aExcludeStarts )
			{
			try
				{
				foreach(UIElement obj in aCanvas.Children)
					{
					var rect = obj as Rectangle;
					if( rect == null ) continue;
					bool found = false;
					foreach(var check in aExcludeStarts)
						{
						if( rect.Name.StartsWith( check ) )
							{
							found = true;
							break;
							}
						}
					if( found ) continue;
					double x, y;
					RectCanvas.GetPosition( rect, out x, out y );
					Rect rectangle = new Rect( x, y, rect.Width, rect.Height );
					bool isInside = rectangle.Contains( aPt );
					if( isInside )
						return rect;
					}
				return null;
				}
			catch(Exception ex)
				{
				logger.Error( "GetRectangleAtMousePosition: got ex: " + ex );
				return null;
				}
			}

		/// <summary>
		/// Builds a new list in the original order without any value found in aExclusions;
		/// duplicates of kept values stay.
		/// </summary>
		public static List<string> RemoveExclusions( List<string> aList, List<string> aExclusions )
			{
			List<string> retVal = new List<string>();
			foreach(string val in aList )
				{
				if( aExclusions.Contains( val ) )
					continue;
				retVal.Add( val );
				}
			return retVal;
			}

		}
	}
