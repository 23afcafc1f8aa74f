/*
 * Runs the word-link group as a scripted tutorial: cards use the tutorial colour schemes with
 * group index 0, ActivateGroup does nothing so touch is never enabled through it, and the driver
 * calls HandMovedTo to advance progress and mark a correct card. The position getters give points
 * on a correct card in the parent's coordinates, and finger coordinates are kept relative to the
 * group so the line takes them as local points.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.TextToSpeech;

namespace DraneRex.Shared.GameObjects
{
	public class GroupWordLinkTutorial : GroupWordLink
	{
		public GroupWordLinkTutorial(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammar qData) :
			base(canvasProps, sprArgs, qData, 0, ObjectUseMode.TUTORIAL)
		{ }

		public GroupWordLinkTutorial Reset(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammar qData)
		{
			base.Reset(canvasProps, sprArgs, qData, 0, ObjectUseMode.TUTORIAL);
			this.SentenceInBox.IsVisible = false;

			return this;
		}

		public float GetWordTouchPositionX(int index) => this.X + this.cardListCorrect[index].CenterX;
		public float GetWordTouchPositionY(int index) => this.Y + this.cardListCorrect[index].Bottom;
		/// <summary>
		/// The tap point lies three quarters of the way down the card; Top 100 and H 40 give 130,
		/// plus the group's Y.
		/// </summary>
		public float GetWordTapPositionY(int index) => this.Y + this.cardListCorrect[index].Top + 0.75f * this.cardListCorrect[index].H;
		public void HandMovedTo(int index)
		{
			this._currentWordIndex++;
			this.cardListCorrect[index].SetCorrect();
		}

		public override void SetFingerCoordinates(float x, float y)
		{
			this.fingerCoords.X = x - this.X; // Because Scaled
			this.fingerCoords.Y = y - this.Y;
			this.IsFingerDown = true;
			this._CalculateLineLink();
		}

		protected override void AddFingerCoordinatesToLine()
		{
			this.linkLine.AddToPath(this.fingerCoords.X, this.fingerCoords.Y);
		}

		public override void ActivateGroup()
		{
		}

		protected override void SetCardPositions() // STATIC FOR TUTORIAL
		{
			GameObjectHelper.SetCardsAtRandomPositions<Card>(this.CanvasProps, cardListCorrect, 0f, 0f, this.W, this.H);
		}
	}
}
