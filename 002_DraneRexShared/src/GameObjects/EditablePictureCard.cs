/*
 * Lays a vocabulary entry's images on a picture card and lets each one, or all together, be
 * dragged to move, scale, rotate or send to the back. _CreateCompositeImage turns the entry's
 * parallel lists of card-relative values into BitmapImage children, and SaveImageChangesToSession
 * writes the current children back into them. The constructor registers DragAndDrop on each child
 * with true, and Destroy repeats that call with false.
 */
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ImageEditing;
using System;

namespace DraneRex.Shared.GameObjects
{
    public class EditablePictureCard : PictureCard, ISprite
    {
        private PictureEditingMode editMode;
        private bool _isAllselected = false;

        /// <summary>
        /// Last touch point in the touched sprite's local coordinates; each move applies the delta
        /// from it and then replaces it.
        /// </summary>
        float startSwipeX;
        float startSwipeY;

        public EditablePictureCard(CanvasProperties canvasProps, SprArgs args, 
            QuestionModelVocabCard vocabInfo, CardColorMode colorMode, PictureEditingMode editMode, bool isAllSelected) : base(canvasProps, args, vocabInfo, colorMode)
        {
            this.editMode = editMode;
            this.vocabInfo = vocabInfo;
            _isAllselected = isAllSelected;
            // Guards against a null child list; every child, whatever its type, gets the handler.
            if (Children != null)
            {
                foreach (ISprite child in Children)
                {
                    child?.AddTouchEventListener(DragAndDrop, true);
                }
            }
        }

        public void SetEditMode(PictureEditingMode editMode)
        {
            this.editMode = editMode;
        }

        public void SetSelectAll(bool isAllSelected)
        {
            _isAllselected = isAllSelected;
        }

        protected override void _CreateCompositeImage(QuestionModelVocabCard vocabInfo)
        {
            // The lists are read by the same index, so the X, Y, scale and rotation lists need at
            // least as many entries as ImageList. Values are fractions of card size: X 0.5 on a
            // 200-wide card gives 100.
            for (int i = 0; i < vocabInfo.ImageList.Count; i++)
            {
                BitmapImage img = new BitmapImage(new SprArgs
                {
                    X = _w * vocabInfo.XList[i],
                    Y = _h * vocabInfo.YList[i],
                    W = _w * vocabInfo.ScaleList[i],
                    H = 0,
                    AnchorX = 0.5f,
                    AnchorY = 0.5f,
                    ScaleAnchorX = 0.5f,
                    ScaleAnchorY = 0.5f,
                    Rotation = vocabInfo.RotationList[i]
                }, vocabInfo.ImageList[i]);

                AddChild(img);
            }
        }

        /// <summary>
        /// Rebuilds all five lists from the current children in child order, skipping
        /// non-BitmapImage children so the lists stay aligned. Scale is folded into width: a
        /// 50-wide image at Scale 2 on a 200-wide card stores 0.5, which _CreateCompositeImage
        /// turns back into W 100 with no separate Scale.
        /// </summary>
        public void SaveImageChangesToSession()
        {
            // Without an entry or a child list nothing is cleared, and the stored layout stays as
            // it was.
            if (vocabInfo != null && Children != null)
            {
                vocabInfo.ScaleList.Clear();
                vocabInfo.RotationList.Clear();
                vocabInfo.XList.Clear();
                vocabInfo.YList.Clear();
                vocabInfo.ImageList.Clear();
                for (int i = 0; i < Children.Count; i++)
                {
                    if (Children[i] is BitmapImage childImg)
                    {
                        vocabInfo.ImageList.Add(childImg.ImageFileName);
                        vocabInfo.ScaleList.Add(childImg.Scale * childImg.W / _w);
                        vocabInfo.RotationList.Add(childImg.Rotation);
                        vocabInfo.XList.Add(childImg.X / _w);
                        vocabInfo.YList.Add(childImg.Y / _h);
                    }
                }
            }
        }

        /// <summary>
        /// A touch down on a hit focuses the sprite and records the point, moves act only while it
        /// has focus, and any other event ends the drag.
        /// </summary>
        public void DragAndDrop(ISprite sprite, SpriteTouchedEventArgs e)
        {
            switch (e.EventType)
            {
                case SpriteTouchedEventType.TOUCH_DOWN:
                    if (sprite.TouchHitTest(e))
                    {
                        e.StopPropagation = true;
                        sprite.IsFocus = true;
                        sprite.LocationLocal(out startSwipeX, out startSwipeY, e.X, e.Y);
                    }
                    break;
                case SpriteTouchedEventType.TOUCH_MOVED:
                    if (sprite.IsFocus)
                    {
                        sprite.LocationLocal(out float currentSwipeX, out float currentSwipeY, e.X, e.Y);
                        e.StopPropagation = true;
                        // In select-all mode the touched sprite's delta moves, scales or rotates
                        // every child, the touched one included.
                        if (_isAllselected)
                        {
                                foreach (ISprite child in Children)
                                {                                 
                                    switch (editMode)
                                    {
                                        case PictureEditingMode.POSITION:
                                            child.SetPosition(child.X + currentSwipeX - startSwipeX, child.Y + currentSwipeY - startSwipeY);
                                            break;
                                        case PictureEditingMode.SCALE:
                                            // Moving the touch one card height toward smaller Y
                                            // adds 1.0 to Scale, kept within 0 to 100: 30 px on a
                                            // 300-high card adds 0.1.
                                            child.Scale = MathHelper.Clamp(child.Scale + (startSwipeY - currentSwipeY) / _h, 0f, 100f);
                                            break;
                                        case PictureEditingMode.ROTATION:
                                            // Dragging one card height turns the image 360°; the
                                            // result wraps into 0–360.
                                            child.Rotation = MathHelper.LoopIterator(child.Rotation + (startSwipeY - currentSwipeY) * 360f / _h, 0f, 360f);
                                            break;
                                    }
                                }
                        }
                        else { 
                        switch (editMode)
                        {
                            case PictureEditingMode.POSITION:
                                sprite.SetPosition(sprite.X + currentSwipeX - startSwipeX, sprite.Y + currentSwipeY - startSwipeY);
                                break;
                            case PictureEditingMode.SCALE:
                                sprite.Scale = MathHelper.Clamp(sprite.Scale + (startSwipeY - currentSwipeY) / _h, 0f, 100f);
                                break;
                            case PictureEditingMode.ROTATION:
                                sprite.Rotation = MathHelper.LoopIterator(sprite.Rotation + (startSwipeY - currentSwipeY) * 360f / _h, 0f, 360f);
                                break;
                        }
                    }
                        // The current point becomes the start, so each move event applies only its
                        // own increment.
                        startSwipeX = currentSwipeX;
                        startSwipeY = currentSwipeY;
                    }
                    break;
                // Release or any other non-move event ends focus; in TO_BACK mode the sprite is
                // sent to the back at that point, so that mode acts on release rather than during
                // the drag.
                default:
                    if (sprite.IsFocus)
                    {
                        if (editMode == PictureEditingMode.TO_BACK)
                        {
                            sprite.ToBack();
                        }
                        e.StopPropagation = true;
                        sprite.IsFocus = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Passes false where the constructor passed true, for the same handler on each child,
        /// before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            if (Children != null)
            {
                foreach (ISprite child in Children)
                {
                    child?.AddTouchEventListener(DragAndDrop, false);
                }
            }
            base.Destroy();
        }
    }
}
