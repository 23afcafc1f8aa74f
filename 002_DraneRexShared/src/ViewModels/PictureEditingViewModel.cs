using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SkiaSharp;
using Xamarin.Essentials;

using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.ImageEditing;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ViewModels
{
	/// <summary>
	/// View model for the vocabulary picture editor. It owns the editing canvas and forwards page
	/// lifecycle, touch and navigation calls to it.
	/// </summary>
	public class PictureEditingViewModel
	{
		public event EventHandler DisplayDataLoaded;						// Notify the main page to display the data when data list loaded is completed.
		public event EventHandler CanvasContentDisplayed;                   // Notify the main page the canvas content is displayed.

		public List<QuestionModelVocabCard> VocabData;

		public bool ReadyToDisplayCanvas { get; set; }
		NativeViewsOnCanvasDimensions nativeViewsOnCanvasDimensions;
		bool _gameInitialised = false;

		public Size2D CanvasSize;
		PictureEditingCanvas picCanvas;

		//---------------------------------------------------
		// Constructor
		public PictureEditingViewModel(NativeViewsOnCanvasDimensions nativeViewDimensions)
		{
			nativeViewsOnCanvasDimensions = nativeViewDimensions;
			// Loading runs on a pool thread, so VocabData stays null until LoadComponents finishes
			// and DisplayDataLoaded is raised.
			Task.Run(() => {
				return LoadComponents();
			});
		}

		public async Task<bool> LoadComponents()
		{
			VocabData = await QuestionManagerVocabCards.GetEditableVocabList();
			// Handlers update the page, so the event is raised on the main thread.
			MainThread.BeginInvokeOnMainThread(() => {
				//Notify the main page the data has been loaded and able to display now.
				DisplayDataLoaded?.Invoke(this, new EventArgs());  
			});
			return true;
		}

		void InitialiseCanvasView(Size2D cSize)
		{
			CanvasSize = cSize;
			CanvasConfig canvasConfig = new CanvasConfig(cSize, cSize, new MinMax(1.0f, 1.0f), new Margin2D(),  // No external canvas margin required
				new Margin2D()); // No internal canvas margin required

			// The canvas is built and started under the shared logic lock, the same lock that
			// pause, stop, resume and destroy take here.
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				picCanvas = new PictureEditingCanvas(VocabData, canvasConfig, nativeViewsOnCanvasDimensions);
				picCanvas.Start();
			}

			MainThread.BeginInvokeOnMainThread(() => {
				//Notify the main page the animation has been initialised and loaded into canvas.
				CanvasContentDisplayed?.Invoke(picCanvas, new EventArgs());
			});
		}

		//[ Event Handler - called from main page ]-------------------
		public void OnPaintSurface(SKCanvas canvas, 
				   int canvasWidth, 
				   int canvasHeight)
		{
			//-------------------------------------------
			// [Initialise Game on first render]
			if (!_gameInitialised)
			{
				canvas.Clear(ColorConfig.MainScreenBackground);

				// Until the page sets ReadyToDisplayCanvas, each paint only clears to the
				// background. The first paint after that builds the canvas at that paint's size.
				if (ReadyToDisplayCanvas)
				{
					InitialiseCanvasView(new Size2D(canvasWidth, canvasHeight));
					_gameInitialised = true;
				}
			}
			//-------------------------------------------
			// [Game Loop]
			if (_gameInitialised)
			{
				picCanvas?.UpdateVisualState(canvas);
			}
		}

		public void OnPause()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				picCanvas?.Pause();
			}
		}

		public void OnStop()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				picCanvas?.Stop();
			}
		}

		public void OnResume()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				// Before the first initialising paint nothing has been started, so resume is
				// ignored.
				if (_gameInitialised)
				{
					picCanvas?.Resume();
				}
			}
		}

		public void Destroy()
		{
			lock (LogicFrameController.lockLogicForMultiThreads)
			{
				if (picCanvas != null)
				{
					picCanvas.Destroy();
					// Nulling turns later calls into no-ops through the null checks, and a second
					// Destroy does nothing.
					picCanvas = null;
				}
			}
		}

		public bool OnTouch(object sender, SpriteTouchedEventArgs touchedArgs)
		{
			// With no canvas yet, the touch is reported as handled.
			return picCanvas == null || picCanvas.OnTouch(sender, touchedArgs);
		}

		public void OnBackNavigation()
		{
			OnPause();
		}

		public void Next()
		{
			// Show next question
			picCanvas?.Next();
		}

		public void Prev()
		{
			// Show previous question
			picCanvas?.Prev();
		}

		public string GetCurrentWord()
		{
			if (picCanvas != null)
			{
				return picCanvas.GetCurrentWord();
			}

			// Empty string while no canvas exists.
			return "";
		}

		public void ResetImage()
		{
			picCanvas?.ResetImage();
		}

		public void SetEditMode(PictureEditingMode mode)
		{
			picCanvas?.SetEditMode(mode);
		}

		public void SetSelectAll(bool all)
		{
			picCanvas?.SetSelectAll(all);
		}

		public async Task<string> GetCompositePictureDataCsvString()
		{
			return await QuestionManagerVocabCards.GetCompositePictureDataCsvString(VocabData);
		}

		public void SaveImageChangesToSession()
		{
			picCanvas?.SaveImageChangesToSession();
		}
	}
}
