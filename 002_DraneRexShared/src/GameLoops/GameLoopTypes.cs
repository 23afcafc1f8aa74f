/*
 * Defines the contract between a game loop and its host. The loop raises events asking the host to
 * show or hide hints, next and end-game buttons and the gameplay tutorial, and to react to level
 * completion and the start of the end sequence; flags report whether those controls should
 * currently show. The host forwards touches, frame drawing, lifecycle calls, button presses and
 * settings changes, and reads history, progress and unit data.
 */
using System.Collections.Generic;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameObjects;

using DraneRex.Shared.Audio;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Interfaces;
using SkiaSharp;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Models;


namespace DraneRex.Shared.GameLoops
{
    /// <summary>
    /// Level completion carries LevelCompleteEventArgs, while the other loop messages carry only
    /// the sender.
    /// </summary>
    public delegate void LevelCompleteEventHandler(object sender, LevelCompleteEventArgs args);
    public delegate void GameMessageEventHandler(object sender);


    public interface IGameLoop
    {
        event LevelCompleteEventHandler LevelComplete;

        event GameMessageEventHandler ShowHints;
        event GameMessageEventHandler HideHints;

        event GameMessageEventHandler ShowNextButton;
        event GameMessageEventHandler ShowEndGameButton;

        event GameMessageEventHandler ShowGameplayTutorial;

        event GameMessageEventHandler EndSequenceBegin;

        bool IsLevelComplete { get; }

        /// <summary>
        /// Unlike ShouldHintsBeShowing, the two button flags can also be set from outside the loop.
        /// </summary>
        bool ShouldNextButtonBeShowing { get; set; }

        bool ShouldEndGameButtonBeShowing { get; set; }

        bool ShouldHintsBeShowing { get; }
 
        UnitData UnitData { get; }

        #region BASE DISPLAY OBJECT METHODS

        bool OnTouch(object sender, SpriteTouchedEventArgs args);

        void UpdateVisualState(SKCanvas canvas);

        void Start();

        void Stop();

        void Pause();

        void Resume();

        void PrepareToDestroy();

        #endregion

        /// <summary>
        /// Triggers saving of history logs
        /// </summary>
        List<History> GetInGameHistory();

        bool HasProgress();

        /// <summary>
        /// Sets the progress using the controller methods
        /// </summary>
        /// <returns>The progress.</returns>
        int GetProgress();

        void OnNextButton();

        void OnListenButton();

        void HideGameLayer(bool hide);

        void OnGameplayTutorialClosed();

        void OnGameSpeedChange();

        void OnCountdownTimerEnabledChange();

        void Destroy();

        int GetTutorialUnitId();
    }
}
