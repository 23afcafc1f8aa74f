/*
 * Lists two game speed modes; their explicit values keep each member's integer fixed even if
 * members are reordered.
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
    public enum GameSpeedMode
    {
        SMASH = 0,
        GROW = 1
    }
}
