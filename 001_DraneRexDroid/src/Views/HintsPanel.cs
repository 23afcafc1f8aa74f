/*
 * Builds a hints panel by turning each tutorial data item into its own vertical box and adding the
 * boxes to the panel in list order. The scale factor is set from the use before any box is built.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Views.InputMethods;
using DraneRex.Shared.ContentData;

namespace DraneRex.Droid.Views
{
	public class HintsPanel : TutorialView
	{
		public HintsPanel(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			
		}

        public override void AddContentToTutorialView(List<TutorialDataItem> tutDataList, TutorialUse use, bool isIncludesMultipleBoxes = false)
        {
            ScaleFactor = TutorialViewConfig.GetScaleFactor(use);

            for (int i = 0; i < tutDataList.Count; i++)
            {
                TutorialDataItem tutDataItem = tutDataList[i];

                // The boxes follow the list order. An empty list adds no boxes but still sets the
                // scale factor.
                AddView(ReturnBoxContainer(tutDataItem, thisContext, this));
            }
        }



        protected override LinearLayout ReturnBoxContainer(TutorialDataItem tutItem, Context context, ViewGroup parent)
        {
            // Box layout parameters are requested with false, and the box is filled by
            // AddItemsToBoxView before it is returned to the caller.
            var newLayout = new LinearLayout(context)
            {   LayoutParameters = TutorialViewConfig.GetBoxContainerLayoutParams(false),
                Orientation = Orientation.Vertical };

            AddItemsToBoxView(tutItem, context, newLayout);

            return newLayout;
        }
    }
}
