/*
 * A plain set of texts, trophy details, jingle and numbers that
 * ProgressCompleteViewModel.InitialiseAnimation fills in for one sub-page and hands to an
 * animation sequencer. The string properties start empty rather than null, so any text a sub-page
 * leaves unset is still safe to draw.
 */
using DraneRex.Shared.Audio;

namespace DraneRex.Shared.ViewModels
{
	// Used to populate a data structure that describes level complete animation data.
	public class ProgressCompleteAnimationViewModel
	{
		public string TextWellDone { get; set; } = string.Empty;
		public string TextFinishedCategoryA { get; set; } = string.Empty;
		public string TextFinishedCategoryB { get; set; } = string.Empty;
		public string TextTitleA { get; set; } = string.Empty;
		public string TextTitleB { get; set; } = string.Empty;
		public string TrophyImage { get; set; } = string.Empty;
		public string AchievementText { get; set; } = string.Empty;
		public string TrophyText { get; set; } = string.Empty;
		public bool IsHasTrophy { get; set; }
		public CurrentProgressCompleteSubPage SubPage { get; set; }

		public SoundClip JingleSound { get; set; }
		/// <summary>
		/// Filled only for the unit and chapter sub-pages; the course and app pages leave it at 0.
		/// </summary>
		public int GameScorePercent { get; set; }
		public int CoursesComplete { get; set; }
		/// <summary>
		/// Only the chapter-complete page sets this, from
		/// Durations.TIMER_LEVEL_COMPLETE_WAIT_SHOW_RATE_PROMPT; the other pages leave it at 0.
		/// </summary>
		public int EndAnimationDelayTime { get; set; }
	}
}
