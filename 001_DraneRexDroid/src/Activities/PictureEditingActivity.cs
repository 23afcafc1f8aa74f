/*
 * Runs the picture editor screen by wiring its buttons, select-all switch and mode radio buttons
 * to a PictureEditingViewModel, which does the editing, drawing and saving. The activity forwards
 * the canvas's paint and touch events to that view model and exports composite picture data as a
 * CSV file. Views and the view model exist only if LoadingSetup.FinishedLoading was true in
 * OnCreate; otherwise OnResume sends the user back to MainActivity. The view model raises
 * DisplayDataLoaded and then CanvasContentDisplayed, and the second of these attaches the touch
 * handler. The paint handler is attached in OnResume and removed in OnStop and during teardown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using SkiaSharp;
using SkiaSharp.Views.Android;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ImageEditing;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DraneRex.Droid.Activities
{
    /// <summary>
    /// Listing Orientation and ScreenSize in ConfigurationChanges keeps the activity from being
    /// recreated on those changes, so the view model and its canvas state survive them.
    /// </summary>
    [Activity(Label = "PictureEditingActivity", Theme = "@style/AppTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PictureEditingActivity : AppCompatActivity
    {
        /// <summary>
        /// Records whether CanvasView_PaintSurface is currently subscribed, so that repeated
        /// OnResume calls never add the handler twice.
        /// </summary>
        private bool _isPaintSurfaceEnabled = false;

        /// <summary>
        /// Null when OnCreate ran before setup finished and again after _DestroyPage, which is why
        /// the lifecycle methods check it before use.
        /// </summary>
        private PictureEditingViewModel picEditingViewModel;

        private FocusableSKGLTextureView canvasView;
        private Button imageEditorPrev;
        private Button imageEditorNext;
        private Button imageEditorReset;
        private Button imageEditorSaveImageChangesToSession;
        private Button imageEditorExport;
        private Android.Widget.Switch imageEditorSelectAll;
        private TextView wordTitle;
        private RadioButton imageEditorPosition;
        private RadioButton imageEditorScale;
        private RadioButton imageEditorRotation;
        private RadioButton imageEditorToBack;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When setup has not finished, nothing is inflated or bound, and OnResume then
            // redirects to MainActivity.
            if (LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.activity_picture_editing);

                canvasView = FindViewById<FocusableSKGLTextureView>(Resource.Id.imageEditorCanvas);
                imageEditorPrev = FindViewById<Button>(Resource.Id.imageEditorPrev);
                imageEditorNext = FindViewById<Button>(Resource.Id.imageEditorNext);
                imageEditorReset = FindViewById<Button>(Resource.Id.imageEditorReset);
                imageEditorSaveImageChangesToSession = FindViewById<Button>(Resource.Id.imageEditorSaveImageChangesToSession);
                imageEditorExport = FindViewById<Button>(Resource.Id.imageEditorExport);
                wordTitle = FindViewById<TextView>(Resource.Id.wordTitle);
                imageEditorSelectAll = FindViewById<Android.Widget.Switch>(Resource.Id.imageEditorSelectAll);
                imageEditorPosition = FindViewById<RadioButton>(Resource.Id.imageEditorPosition);
                imageEditorScale = FindViewById<RadioButton>(Resource.Id.imageEditorScale);
                imageEditorRotation = FindViewById<RadioButton>(Resource.Id.imageEditorRotation);
                imageEditorToBack = FindViewById<RadioButton>(Resource.Id.imageEditorToBack);

                imageEditorPrev.Click += ImageEditorPrev_Click;
                imageEditorNext.Click += ImageEditorNext_Click;
                imageEditorReset.Click += ImageEditorReset_Click;
                imageEditorSaveImageChangesToSession.Click += ImageEditorSaveImageToSession_Click;
                imageEditorExport.Click += ImageEditorExport_Click;
                imageEditorSelectAll.Click += ImageEditorSelectAll_Click;
                // All four radio buttons share one handler, which tells them apart by view id.
                imageEditorPosition.Click += RadioClicked;
                imageEditorScale.Click += RadioClicked;
                imageEditorRotation.Click += RadioClicked;
                imageEditorToBack.Click += RadioClicked;

                // Canvas layout sizes are read from resources before the view model is built, so
                // they are fixed for its lifetime.
                picEditingViewModel = new PictureEditingViewModel(GetNativeViewsOnCanvasDimensions());

                // Wire up event handlers

                // When data is loaded, make the canvas visible so the new image will display properly
                picEditingViewModel.DisplayDataLoaded += DisplayDataLoaded;

                // When the canvas is redrawn, add the touch handler because we don't want it too early.
                picEditingViewModel.CanvasContentDisplayed += CanvasDisplayed;
            }
        }

        private void RadioClicked(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;
            // Only a button that ends up checked changes the mode, and an id not listed below
            // falls back to POSITION.
            if (rb.Checked)
            {
                PictureEditingMode mode =
                    (
                        rb.Id == Resource.Id.imageEditorPosition ? PictureEditingMode.POSITION :
                        rb.Id == Resource.Id.imageEditorScale ? PictureEditingMode.SCALE :
                        rb.Id == Resource.Id.imageEditorRotation ? PictureEditingMode.ROTATION :
                        rb.Id == Resource.Id.imageEditorToBack ? PictureEditingMode.TO_BACK :
                        PictureEditingMode.POSITION
                    );

                picEditingViewModel.SetEditMode(mode);
            }
        }

        private void ImageEditorSelectAll_Click(object sender, EventArgs e)
        {
            // The switch's Checked value is read after the click has toggled it, so the view model
            // gets the new state.
            picEditingViewModel.SetSelectAll(imageEditorSelectAll.Checked);
        }

        private void ImageEditorExport_Click(object sender, EventArgs e)
        {
            // The export runs on the thread pool so the click returns at once, and its returned
            // task is not awaited.
            Task.Run(() => ExportData());
        }

        public async Task<bool> ExportData()
        {
            // The view model builds the CSV text, and then the platform file helper from
            // ServiceContainer writes it under a fixed file name.
            string ret = await picEditingViewModel.GetCompositePictureDataCsvString();
            IFileAccessHelper fileAccessHelper = ServiceContainer.Resolve<IFileAccessHelper>();
            fileAccessHelper.ExportTextFile("composite_images_from_xamarin.csv", ret);

            return true;
        }

        private void ImageEditorSaveImageToSession_Click(object sender, EventArgs e)
        {
            picEditingViewModel.SaveImageChangesToSession();
        }

        private void ImageEditorReset_Click(object sender, EventArgs e)
        {
            picEditingViewModel.ResetImage();
        }

        private void ImageEditorNext_Click(object sender, EventArgs e)
        {
            // The title is read after Next so it shows the word of the item just moved to.
            picEditingViewModel.Next();
            wordTitle.Text = picEditingViewModel.GetCurrentWord();
        }

        private void ImageEditorPrev_Click(object sender, EventArgs e)
        {
            picEditingViewModel.Prev();
            wordTitle.Text = picEditingViewModel.GetCurrentWord();
        }

        private void DisplayDataLoaded(object sender, EventArgs e)
        {
            // Set a refresh (invalidate)
            // Make the canvas visible to the user
            // Show the word as title
            picEditingViewModel.ReadyToDisplayCanvas = true;
            // Setting ReadyToDisplayCanvas passes control back to the view model, which decides
            // when the canvas is drawn.
            wordTitle.Text = picEditingViewModel.GetCurrentWord();
        }

        private void CanvasDisplayed(object sender, EventArgs e)
        {
            // CanvasContentDisplayed may be raised off the UI thread, so the touch handler is
            // attached through RunOnUiThread. The first word exists only now that the canvas does.
            base.RunOnUiThread(() =>
            {
                wordTitle.Text = picEditingViewModel.GetCurrentWord();
                canvasView.Touch += CanvasView_Touch;
            });
        }

        private void CanvasView_PaintSurface(object sender, SKPaintGLSurfaceEventArgs args)
        {
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // The size passed is the GL backend render target's width and height in pixels, not
            // the view's layout size.
            picEditingViewModel.OnPaintSurface(canvas, args.BackendRenderTarget.Width, args.BackendRenderTarget.Height);
        }


        private NativeViewsOnCanvasDimensions GetNativeViewsOnCanvasDimensions()
        {
            // The arguments are the action bar height twice as precise pixels, a zero, the tab bar
            // height and the button border, all taken from Android dimension resources.
            return new NativeViewsOnCanvasDimensions(
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.default_actionbar_height),
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.default_actionbar_height),
                0,
                ResourceHelper.GetDimensionInPixels(Resource.Dimension.tabBarHeight),
                ResourceHelper.GetDimensionInPixels(Resource.Dimension.button_border)
                );
        }

        private void CanvasView_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event != null)
            {
                // Masking with MotionEventActions.Mask strips the pointer index bits, so Down maps
                // to TOUCH_DOWN and Move to TOUCH_MOVED. Every other action, such as Up, Cancel or
                // a second finger's PointerUp, maps to TOUCH_UP.
                SpriteTouchedEventType eventType =
                (e.Event.Action & MotionEventActions.Mask) == MotionEventActions.Down
                            ? SpriteTouchedEventType.TOUCH_DOWN
                            : (e.Event.Action & MotionEventActions.Mask) == MotionEventActions.Move
                                ? SpriteTouchedEventType.TOUCH_MOVED
                                : SpriteTouchedEventType.TOUCH_UP;

                SpriteTouchedEventArgs spriteTouchedEventArgs = new SpriteTouchedEventArgs()
                {
                    X = e.Event.GetX(),
                    Y = e.Event.GetY(),
                    EventType = eventType
                };

                // This compares the unmasked Action, so only plain Down, Move and Up reach the
                // view model. For example, Cancel is given TOUCH_UP above but is dropped here.
                if ((e.Event.Action == MotionEventActions.Down || e.Event.Action == MotionEventActions.Move) || e.Event.Action == MotionEventActions.Up)
                {
                    picEditingViewModel.OnTouch(sender, spriteTouchedEventArgs);
                }
            }

            // Leaving the event unhandled lets the view's own touch processing run as well.
            e.Handled = false;
        }

        /// <summary>
        /// Controls whether the view's surface is painted.  Call this with false when the user is in a 
        /// different screen so that the canvas will no longer attempt to paint itself.
        /// </summary>
        private void EnablePaintSurface(bool enable)
        {
            // Subscribing only when not already enabled avoids a duplicate handler. Disabling
            // always unsubscribes, and removing a handler that is not attached does nothing in C#.
            if (enable && !_isPaintSurfaceEnabled)
            {
                canvasView.PaintSurface += CanvasView_PaintSurface;

                _isPaintSurfaceEnabled = true;
            }
            else if (!enable)
            {
                canvasView.PaintSurface -= CanvasView_PaintSurface;

                _isPaintSurfaceEnabled = false;
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading && picEditingViewModel != null)
            {
                // The view model resumes before painting is re-enabled, so the first paint after a
                // resume goes to a resumed view model.
                picEditingViewModel?.OnResume();
                EnablePaintSurface(true);
            }
            else
            {
                // ClearTop brings an existing MainActivity forward and closes the activities above
                // it, and Finish removes this screen so it cannot be returned to without setup.
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        protected override void OnPause()
        {
            if (LoadingSetup.FinishedLoading)
            {
                // The null-conditional covers the case where setup finished after OnCreate had
                // already skipped creating the view model.
                picEditingViewModel?.OnPause();
            }
            base.OnPause();
        }

        protected override void OnStop()
        {
            if (LoadingSetup.FinishedLoading && picEditingViewModel != null)
            {
                // Painting is unhooked before the view model stops, so no paint callback reaches a
                // stopped view model.
                EnablePaintSurface(false);
                picEditingViewModel?.OnStop();
            }

            base.OnStop();
        }

        private void _DestroyPage()
        {
            // Reverses each subscription made in OnCreate, CanvasDisplayed and EnablePaintSurface,
            // so the views hold no delegates back to this activity.
            imageEditorPrev.Click -= ImageEditorPrev_Click;
            imageEditorNext.Click -= ImageEditorNext_Click;
            imageEditorReset.Click -= ImageEditorReset_Click;
            imageEditorSaveImageChangesToSession.Click -= ImageEditorSaveImageToSession_Click;
            imageEditorExport.Click -= ImageEditorExport_Click;
            imageEditorSelectAll.Click -= ImageEditorSelectAll_Click;
            imageEditorPosition.Click -= RadioClicked;
            imageEditorScale.Click -= RadioClicked;
            imageEditorRotation.Click -= RadioClicked;
            imageEditorToBack.Click -= RadioClicked;

            // The view model's events are detached before Destroy and the reference is cleared
            // afterwards, so later lifecycle checks see null and skip it.
            picEditingViewModel.DisplayDataLoaded -= DisplayDataLoaded;
            picEditingViewModel.CanvasContentDisplayed -= CanvasDisplayed;
            picEditingViewModel.Destroy();
            picEditingViewModel = null;

            // If CanvasContentDisplayed never fired, the touch handler was never added and this
            // removal does nothing.
            canvasView.Touch -= CanvasView_Touch;
            EnablePaintSurface(false);
        }

        protected override void OnDestroy()
        {
            // The views and view model exist only when OnCreate ran with setup finished, so
            // teardown runs only when the view model was created.
            if (LoadingSetup.FinishedLoading && picEditingViewModel != null)
            {
                _DestroyPage();
            }

            base.OnDestroy();
        }
    }
}
