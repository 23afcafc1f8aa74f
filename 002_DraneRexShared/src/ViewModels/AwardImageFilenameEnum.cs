/*
 * Lists the award images in index order, with nineteen members. The last member,
 * award_time_one_hundred, is 18, since values run from 0 by position. The trailing comma after it
 * is allowed and adds nothing.
 */
using System;
using Newtonsoft.Json;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using Xamarin.Essentials;
using DraneRex.Shared.GameObjects;

namespace DraneRex.Shared.ViewModels
{
    /// <summary>
    /// Zero-Based Index Awards starting at Red Rosette
    /// </summary>
    public enum AwardImageFilenameEnum
    {
        award_rosette_red,
        award_rosette_blue,
        award_cup,
        award_challenge_one,
        award_challenge_two,
        award_challenge_three,
        award_challenge_four,
        award_challenge_five,
        award_scroll_red,
        award_scroll_green,
        award_scroll_blue,
        award_scroll_purple,
        award_time_one,
        award_time_three,
        award_time_five,
        award_time_ten,
        award_time_thirty,
        award_time_fifty,
        award_time_one_hundred,
    }
}
