/*
 * Shows frame timing over one-second windows. Each Update counts a draw, measures the gap since
 * the previous Update with a Stopwatch, and folds the latest logic, calc and buffer durations from
 * LogicFrameController into running maxima and minima. Once more than 1000 ms of gaps have added
 * up, it prints the maxima and frame counts, copies the static LastMessage to a second text line,
 * and resets everything for the next window.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;
using System;
using System.Diagnostics;

namespace DraneRex.Shared.GameObjects
{
    public class DebugText : TextObject, ISprite
            { 
            private float currentTime = 0;
            private float _longestDrawFrame = 0;
            /// <summary>
            /// Minima start at 1000 so the first sample replaces them.
            /// </summary>
            private float _shortestDrawFrame = 1000;

            private int drawFrameCount = 0;
            private float lastMem = 0;
            private float lastMemT = 0;

            Stopwatch stopwatch = new Stopwatch();
            private int totGPUOver = 0;
            private int totLogicOver = 0;

            private float _lastDrawTime = 0f;
            private float tTot = 0f;
            private float lastFrame = 0f;
            private double _longestLogicFrame = 0;
            private double _shortestLogicFrame = 1000;
            private double _longestBufferFrame = 0;
            private double _shortestBufferFrame = 1000;
            private double _longestCalcFrame = 0;
            private double _shortestCalcFrame = 1000;

            private TextObject text2;
            private CanvasProperties CanvasProps;

            private float mem;
            private float memChange;
            private float memT;

            private float memChangeT;

            float frameGPUCounter = 0;
            float frameLogicCounter = 0;

            private float totalOverForSession = 0;
            /// <summary>
            /// Static, so any code can set it; it appears on the second line at the next window
            /// refresh.
            /// </summary>
            public static string LastMessage = String.Empty;
            private int lastLogicFrameCount = 0;

            /// <summary>
            /// Fields in order: longest logic, calc and buffer durations, logic frame count,
            /// longest draw gap in ms, and Update count for the window.
            /// </summary>
            const string t1 = "L: {0:0}, C:{1:0}, B: {2:0}, {3:0}f, G: {4:0}ms, {5:0}f";

            const string t2 = "Ca:{1:0}, Bu: {3:0}, MM: {4:n3}M ({5:n3}), TM: {6:n3}M ({7:n0})";

            public DebugText(CanvasProperties canvasProps, SprArgs args) : base(args, canvasProps.Font.Debug, new string(""))
            {
                CanvasProps = canvasProps;
                PaintAttributes debugFont = canvasProps.Font.Debug;
                debugFont.SetFillColor(SkiaSharp.SKColors.Yellow);
                // The second line is placed one text size below the first.
                text2 = new TextObject(new SprArgs { Y = debugFont.Fill.TextSize }, debugFont, "");
                AddChild(text2);
                stopwatch.Start();
            }

            public void Update()
            {
                frameGPUCounter++;
                tTot = stopwatch.ElapsedMilliseconds;

                // Gap in ms since the previous Update; the first call measures from construction,
                // when the stopwatch started.
                lastFrame = tTot - _lastDrawTime;
            
                // Logic stats are taken only when the logic frame count has moved, so one duration
                // isn't sampled twice.
                if (LogicFrameController.LogicFrameCount != lastLogicFrameCount)
                {
                    if (LogicFrameController.LastLogicFrameDuration > _longestLogicFrame)
                    {
                        _longestLogicFrame = LogicFrameController.LastLogicFrameDuration;
                    }

                    if (LogicFrameController.LastLogicFrameDuration < _shortestLogicFrame)
                    {
                        _shortestLogicFrame = LogicFrameController.LastLogicFrameDuration;
                    }

                    if (LogicFrameController.LastLogicFrameDuration > 8)
                    {
                        totLogicOver++;
                    }

                    // Adds the logic frames passed since the last Update, clamped to 1..1000: a
                    // counter going from 120 to 123 adds 3.
                    frameLogicCounter += Math.Clamp(LogicFrameController.LogicFrameCount - lastLogicFrameCount, 1, 1000);
                }

                lastLogicFrameCount = LogicFrameController.LogicFrameCount;

                // Calc and buffer durations are read on every Update, even with no new logic
                // frame; repeated values can't change a minimum or maximum.
                if (LogicFrameController.LastCalcFrameDuration > _longestCalcFrame)
                {
                    _longestCalcFrame = LogicFrameController.LastCalcFrameDuration;
                }

                if (LogicFrameController.LastCalcFrameDuration < _shortestCalcFrame)
                {
                    _shortestCalcFrame = LogicFrameController.LastCalcFrameDuration;
                }

                if (LogicFrameController.LastBufferFrameDuration > _longestBufferFrame)
                {
                    _longestBufferFrame = LogicFrameController.LastBufferFrameDuration;
                }

                if (LogicFrameController.LastBufferFrameDuration < _shortestBufferFrame)
                {
                    _shortestBufferFrame = LogicFrameController.LastBufferFrameDuration;
                }
           
                if (lastFrame > _longestDrawFrame)
                {
                    _longestDrawFrame = lastFrame;
                }

                if (lastFrame < _shortestDrawFrame)
                {
                    _shortestDrawFrame = lastFrame;
                }

                // 8 ms is the over-budget line for both draw and logic frames.
                if (lastFrame > 8)
                {
                    totGPUOver++;
                    totalOverForSession++;
                }

                drawFrameCount++;
                _lastDrawTime = tTot;
                currentTime += lastFrame;
                // The window closes on the first Update after the gaps pass 1000 ms: with 17 ms
                // gaps, 59 × 17 = 1003 closes it on the 59th.
                if (currentTime > 1000)
                {
                    // Memory is read only when the debug config enables it; GetTotalMemory(false)
                    // reads bytes without forcing a collection, and dividing by 1048576 gives MiB.
                    if (MainConfig.Debug.IsMemoryMeasuredInDebug)
                {
                    mem = GC.GetTotalMemory(false) / 1048576f;
                    memChange = mem - lastMem;
                    lastMem = mem;


                    memChangeT = memT - lastMemT;
                    lastMemT = memT;
                }

                TextValue = String.Format(t1, _longestLogicFrame, _longestCalcFrame, _longestBufferFrame, frameLogicCounter, _longestDrawFrame, frameGPUCounter);
                    text2.TextValue = DebugText.LastMessage;
                    // Resetting all counters makes each printed figure cover only the window just
                    // ended.
                    currentTime = 0;
                    drawFrameCount = 0;

                    totGPUOver = 0;
                    frameGPUCounter = 0;

                    totLogicOver = 0;
                    frameLogicCounter = 0;

                    _longestDrawFrame = 0;
                    _longestLogicFrame = 0;
                    _longestCalcFrame = 0;
                    _longestBufferFrame = 0;
                    _shortestDrawFrame = 1000;
                    _shortestLogicFrame = 1000;
                    _shortestCalcFrame = 1000;
                    _shortestBufferFrame = 1000;
                }
               
        }

            /// <summary>
            /// Stops the stopwatch before the base teardown.
            /// </summary>
            public override void Destroy()
            {
                stopwatch.Stop();
                base.Destroy();
            }
        }
}
