namespace WpfGameLib
	{
	/// <summary>
	/// A sprite queued in a SpriteAnimatedSequenceList, with the state of its animations.
	/// </summary>
	public class SpriteAnimatedProperty
		{
		public enum AnimStates { INITIAL, RUNNING, COMPLETED };

		internal SpriteAnimatedSequenceImage Sprite { get; private set; }
		internal AnimStates State { get; set; }

		internal SpriteAnimatedProperty( SpriteAnimatedSequenceImage aSprite, AnimStates aState )
			{
			Sprite = aSprite;
			State = aState;
			}
		}
	}
