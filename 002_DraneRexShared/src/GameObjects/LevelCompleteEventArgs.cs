/*
 * Event argument type that carries no data.
 */
namespace DraneRex.Shared.GameObjects
{
	public class LevelCompleteEventArgs
	{
		public LevelCompleteEventArgs() { }
	}
}
