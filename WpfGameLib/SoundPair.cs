namespace WpfGameLib
	{
	/// <summary>
	/// A sound key and the path of its wave file.
	/// </summary>
	public class SoundPair
		{
		internal string Key { get; private set; }
		internal string WavPath { get; private set; }

		public SoundPair( string aKey, string aWavPath )
			{
			Key = aKey;
			WavPath = aWavPath;
			}
		}
	}
