/*
 * Defines five card states with fixed integer values, and a CreateCard delegate type that builds a
 * Card from sprite arguments, vocabulary card data and a colour mode.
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
    public enum CardState
    {
        CORRECT = 0,
        INCORRECT = 1,
        IDLE = 2,
        DRAG = 3,
        SHOOT = 4,
    }

    public delegate Card CreateCard(SprArgs args, QuestionModelVocabCard vocabInfo, CardColorMode colorMode);
}
