using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.GFXSprites
{
    public static class SpriteHelper
    {
        //wRequested indicates a desired full width only.  because of int conversion the returned scale is not exactly item w/h match
        //hRequested indicates a desired full height only.  because of int conversion the returned scale is not exactly item w/h match
        public static void SetImageDimensionsFromRequestedDimension(string fileNameWithoutExtension, float wRequested, float hRequested, out float w, out float h, out float scale)
        {
            IResourceHelper helper = ThisDevice.ResourceHelper;
            helper.GetBitmapDimensionsWithoutLoading(fileNameWithoutExtension, out float w1, out float h1);

            // The result fits inside both requested sizes and keeps the bitmap aspect. A 200x100
            // bitmap asked for 100x100 gives scale 0.5 and size 100x50.
            if(wRequested != 0 && hRequested != 0)
            {
                // A bitmap height of 0 makes the aspect ratio infinite or NaN.
                float bitmapAspectRatio = w1/h1;
                float requestedAspectRatio = wRequested/hRequested;

                if (bitmapAspectRatio > requestedAspectRatio)
                {//w is the limiting factor
                    scale = wRequested/w1;
                    h = h1 * scale;
                    w = wRequested;
                }
                else
                {//h is the limiting factor
                    scale = hRequested/h1;
                    w = w1 * scale;
                    h = hRequested;
                }
            }
            else if (wRequested != 0)
            {
                scale = wRequested/w1;
                w = wRequested;
                h = h1 * scale;
            }
            else if(hRequested != 0)
            {
                scale = hRequested/h1;
                w = w1 * scale;
                h = hRequested;
            }
            else
            {
                // If neither size is requested, every output is 0, including scale.
                h = 0;
                w = 0;
                scale = 0;
            }
        }
    }
}
