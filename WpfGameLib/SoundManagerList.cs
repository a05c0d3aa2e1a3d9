using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using NLog;

namespace WpfGameLib
	{
	/// <summary>
	/// The game's sounds, one SoundPlayer per key.
	/// </summary>
	public class SoundManagerList
		{
		private static Logger logger = LogManager.GetCurrentClassLogger();
		private Dictionary<string, SoundPlayer> mPlayers = new Dictionary<string, SoundPlayer>();

		/// <summary>
		/// Loads one player per pair; paths are relative to the working directory. Each file that
		/// is missing or can't be loaded adds one line to aErrors and makes the result false; the
		/// other sounds are still registered.
		/// </summary>
		public bool AddSoundPlayerList( List<SoundPair> aPairs, out List<string> aErrors )
			{
			aErrors = new List<string>();
			foreach( SoundPair pair in aPairs )
				{
				if( !File.Exists( pair.WavPath ) )
					{
					aErrors.Add( pair.Key + ": file not found '" + pair.WavPath + "'" );
					continue;
					}
				try
					{
					SoundPlayer player = new SoundPlayer( pair.WavPath );
					player.Load();
					mPlayers[pair.Key] = player;
					}
				catch( Exception ex )
					{
					aErrors.Add( pair.Key + ": can't load '" + pair.WavPath + "': " + ex.Message );
					}
				}
			return aErrors.Count == 0;
			}

		/// <summary>
		/// Plays the sound registered under aKey, in the background unless aWait is true. A key
		/// without a loaded sound, or a sound that fails to play, is only logged.
		/// </summary>
		public void StartSound( string aKey, bool aWait = false )
			{
			SoundPlayer player;
			if( !mPlayers.TryGetValue( aKey, out player ) )
				{
				logger.Warn( "StartSound: no sound loaded for '" + aKey + "'" );
				return;
				}
			try
				{
				if( aWait )
					player.PlaySync();
				else
					player.Play();
				}
			catch( Exception ex )
				{
				logger.Error( "StartSound: '" + aKey + "' got ex: " + ex.Message );
				}
			}
		}
	}
