using System;
using System.Collections.Generic;

namespace WpfGameLib
	{
	/// <summary>
	/// Sprites whose queued DoubleAnimations run together; when all have finished, the callback is
	/// called once with its argument.
	/// </summary>
	public class SpriteAnimatedSequenceList
		{
		private List<SpriteAnimatedProperty> mItems = new List<SpriteAnimatedProperty>();
		private Action<object> mOnAllCompleted;
		private object mArg;
		private int mRunning;

		public SpriteAnimatedSequenceList( Action<object> aOnAllCompleted, object aArg )
			{
			mOnAllCompleted = aOnAllCompleted;
			mArg = aArg;
			}

		public int Count { get { return mItems.Count; } }

		public void AddToItems( SpriteAnimatedSequenceImage aSprite, SpriteAnimatedProperty.AnimStates aState )
			{
			mItems.Add( new SpriteAnimatedProperty( aSprite, aState ) );
			}

		/// <summary>
		/// Starts the queued animations of every sprite that is on aCanvas (the queues of the
		/// others are dropped). If none was started, the callback is called at once.
		/// </summary>
		public void BeginDoubleAnimations( RectCanvas aCanvas )
			{
			foreach( SpriteAnimatedProperty item in mItems )
				{
				item.State = SpriteAnimatedProperty.AnimStates.RUNNING;
				mRunning += item.Sprite.BeginDoubleAnimations( aCanvas, OnAnimationCompleted );
				}
			if( mRunning == 0 )
				AllCompleted();
			}

		private void OnAnimationCompleted( object aSender, EventArgs aArgs )
			{
			mRunning--;
			if( mRunning == 0 )
				AllCompleted();
			}

		private void AllCompleted()
			{
			foreach( SpriteAnimatedProperty item in mItems )
				item.State = SpriteAnimatedProperty.AnimStates.COMPLETED;
			if( mOnAllCompleted != null )
				mOnAllCompleted( mArg );
			}
		}
	}
