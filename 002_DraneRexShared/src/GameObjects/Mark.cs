/*
 * Defines three marks with explicit integers: CORRECT is 0, INCORRECT is 1 and NOTHING is 2,
 * unchanged by member order.
 */
using System;
using SkiaSharp;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Xamarin.Essentials;
using static System.Math;

namespace DraneRex.Shared.GameObjects
{
    public enum Mark
    {
        CORRECT = 0,
        INCORRECT = 1,
        NOTHING = 2
    }
}
