/*
 * A canvas type that adds no behaviour of its own and forwards every constructor argument
 * unchanged to TutSentenceLink.
 */
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.Animations
{
	/// <summary>
	/// Declares no members of its own, so TutSentenceLink's members must satisfy IAnimationCanvas.
	/// </summary>
	public class TutListening: TutSentenceLink, IAnimationCanvas
	{

		public TutListening(UnitData unitData, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool isOverlay = false) : base(unitData, canvasConfig, nativeElements, isOverlay)
		{
		}
	}
}
