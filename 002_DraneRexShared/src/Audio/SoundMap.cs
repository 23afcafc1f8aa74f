/*
 * Static lookup of game sounds: each SoundClip maps to a named resource and a SoundType, and each
 * SoundSet lists the clips that belong to a scope from a single unit up to the whole app. Both
 * tables are built once in the static constructor and read through accessors that index the
 * dictionaries directly, so an unknown clip or set throws KeyNotFoundException instead of
 * returning null. The sets nest: CHAPTER's jingles are within COURSE's, COURSE's within APP's, and
 * every set within ALL. UNIT swaps the chapter jingle for the two unit jingles.
 */
using Plugin.InAppBilling;
using DraneRex.Shared.Config;
using DraneRex.Shared.GameObjects;
using System;
using System.Collections.Generic;
using DraneRex.Shared.Interfaces;
using System.Linq;

namespace DraneRex.Shared.Audio
{
    internal static class SoundMap
    {
        /// <summary>
        /// Keyed by clip and assigned once in the static constructor; nothing in this class
        /// replaces it afterwards.
        /// </summary>
        private static Dictionary<SoundClip, SoundProperty> map;
        /// <summary>
        /// Each list keeps the order it was written in, and membership checks scan it in that
        /// order.
        /// </summary>
        private static Dictionary<SoundSet, List<SoundClip>> SoundSets;
        /// <summary>
        /// Returns the dictionary itself, so any change a caller makes to it is seen by every later
        /// lookup.
        /// </summary>
        public static Dictionary<SoundClip, SoundProperty> Map
        {
            get
            {
                return map;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a clip with no entry; each of the 21 clips in the ALL
        /// set has one.
        /// </summary>
        public static SoundProperty GetSoundFile(SoundClip clip)
        {
            return map[clip];
        }

        /// <summary>
        /// Returns the stored list rather than a copy, so a caller that changes it changes the set
        /// for everyone.
        /// </summary>
        public static List<SoundClip> GetSoundSet(SoundSet Set)
        {
            return SoundSets[Set];
        }

        /// <summary>
        /// Linear scan of the set's list; for example, IsSoundSetContains(SoundSet.CHAPTER,
        /// SoundClip.JINGLE_COURSE_COMPLETE) is false, while the same clip in COURSE gives true.
        /// </summary>
        public static bool IsSoundSetContains(SoundSet Set, SoundClip clip)
        {
            return SoundSets[Set].Contains(clip);
        }

        /// <summary>
        /// From the tables below: ALL gives 21, APP 19, COURSE 18, UNIT 18 and CHAPTER 17.
        /// </summary>
        public static int SoundSetCount(SoundSet Set)
        {
            return SoundSets[Set].Count;
        }

        /// <summary>
        /// Runs once, before the first use of any static member. Dictionary.Add throws on a
        /// repeated key, so adding a clip twice here would fail the type's initialization, and
        /// every later use of SoundMap would throw TypeInitializationException.
        /// </summary>
        static SoundMap()
        {
            // Filled in a local and only then assigned to the field, so the field goes straight
            // from unset to the complete table.
            Dictionary<SoundClip, SoundProperty> _map = new Dictionary<SoundClip, SoundProperty>();
            // Eight numbered chime clips, each with its own resource.
            _map.Add(SoundClip.CORRECT_HIT_1,                   new SoundProperty("snd_chime1", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_2,                   new SoundProperty("snd_chime2", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_3,                   new SoundProperty("snd_chime3", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_4,                   new SoundProperty("snd_chime4", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_5,                   new SoundProperty("snd_chime5", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_6,                   new SoundProperty("snd_chime6", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_7,                   new SoundProperty("snd_chime7", SoundType.SFX));
            _map.Add(SoundClip.CORRECT_HIT_8,                   new SoundProperty("snd_chime8", SoundType.SFX));
            // Two wall bounce variants, tagged SFX like the chimes.
            _map.Add(SoundClip.WALL_BOUNCE_1,                   new SoundProperty("snd_bounce1", SoundType.SFX));
            _map.Add(SoundClip.WALL_BOUNCE_2,                   new SoundProperty("snd_bounce2", SoundType.SFX));
            // Played for the last correct answer and kept apart from the numbered chimes.
            _map.Add(SoundClip.LAST_CORRECT_ANSWER,             new SoundProperty("snd_chime_strum", SoundType.SFX));
            _map.Add(SoundClip.DUD,                             new SoundProperty("snd_dud", SoundType.SFX));
            // Every JINGLE_ clip, plus LEVEL_COMPLETE_TROPHY, is tagged JINGLE; all other clips
            // are SFX.
            _map.Add(SoundClip.JINGLE_UNIT_COMPLETE,            new SoundProperty("snd_jingle_soft_nice", SoundType.JINGLE));
            // JINGLE_UNIT_COMPLETE_WITH_TROPHY and JINGLE_CHAPTER_COMPLETE name the same resource,
            // so they sound alike but stay separate keys for the sets.
            _map.Add(SoundClip.JINGLE_UNIT_COMPLETE_WITH_TROPHY,new SoundProperty("snd_jingle_short_very_good",SoundType.JINGLE));
            _map.Add(SoundClip.JINGLE_CHAPTER_COMPLETE,         new SoundProperty("snd_jingle_short_very_good", SoundType.JINGLE));
            _map.Add(SoundClip.JINGLE_COURSE_COMPLETE,          new SoundProperty("snd_jingle_long_magnificent", SoundType.JINGLE));
            _map.Add(SoundClip.JINGLE_APP_COMPLETE,             new SoundProperty("snd_jingle_short_good_job",  SoundType.JINGLE));
            // Three stamp variants, tagged SFX.
            _map.Add(SoundClip.STAMP_1,                         new SoundProperty("snd_stamp1", SoundType.SFX));
            _map.Add(SoundClip.STAMP_2,                         new SoundProperty("snd_stamp2", SoundType.SFX));
            _map.Add(SoundClip.STAMP_3,                         new SoundProperty("snd_stamp3", SoundType.SFX));

            // Tagged JINGLE although it is not one of the JINGLE_ clips; it also appears in all
            // five sets.
            _map.Add(SoundClip.LEVEL_COMPLETE_TROPHY,           new SoundProperty("snd_ding", SoundType.JINGLE));



            // Assigned before the sets are built; the sets refer to clips only by enum value and
            // never read this dictionary.
            map = _map;


            // ALL holds the same 21 clips as the map, in a different order: the last-answer and
            // dud clips come before the wall bounces.
            Dictionary<SoundSet, List<SoundClip>> _SoundSets = new Dictionary<SoundSet, List<SoundClip>>();
            // ALL is the only set holding every clip in the map.
            _SoundSets.Add(SoundSet.ALL, new List<SoundClip> { SoundClip.CORRECT_HIT_1,
                                                                  SoundClip.CORRECT_HIT_2,
                                                                  SoundClip.CORRECT_HIT_3,
                                                                  SoundClip.CORRECT_HIT_4,
                                                                  SoundClip.CORRECT_HIT_5,
                                                                  SoundClip.CORRECT_HIT_6,
                                                                  SoundClip.CORRECT_HIT_7,
                                                                  SoundClip.CORRECT_HIT_8,
                                                                  SoundClip.LAST_CORRECT_ANSWER,
                                                                  SoundClip.DUD,
                                                                  SoundClip.WALL_BOUNCE_1,
                                                                  SoundClip.WALL_BOUNCE_2,
                                                                SoundClip.JINGLE_UNIT_COMPLETE,
                                                                SoundClip.JINGLE_UNIT_COMPLETE_WITH_TROPHY,
                                                                SoundClip.JINGLE_CHAPTER_COMPLETE,
                                                                SoundClip.JINGLE_COURSE_COMPLETE,
                                                                SoundClip.JINGLE_APP_COMPLETE,
                                                                SoundClip.STAMP_1,
                                                                SoundClip.STAMP_2,
                                                                SoundClip.STAMP_3,
                                                                SoundClip.LEVEL_COMPLETE_TROPHY
            });


            // APP leaves out the two unit jingles but keeps the chapter, course and app
            // jingles.
            _SoundSets.Add(SoundSet.APP, new List<SoundClip> { SoundClip.CORRECT_HIT_1,
                                                                SoundClip.CORRECT_HIT_2,
                                                                SoundClip.CORRECT_HIT_3,
                                                                SoundClip.CORRECT_HIT_4,
                                                                SoundClip.CORRECT_HIT_5,
                                                                SoundClip.CORRECT_HIT_6,
                                                                SoundClip.CORRECT_HIT_7,
                                                                SoundClip.CORRECT_HIT_8,
                                                                SoundClip.LAST_CORRECT_ANSWER,
                                                                SoundClip.DUD,
                                                                SoundClip.WALL_BOUNCE_1,
                                                                SoundClip.WALL_BOUNCE_2,
                                                                SoundClip.JINGLE_CHAPTER_COMPLETE,
                                                                SoundClip.JINGLE_COURSE_COMPLETE,
                                                                SoundClip.JINGLE_APP_COMPLETE,
                                                                SoundClip.STAMP_1,
                                                                SoundClip.STAMP_2,
                                                                SoundClip.STAMP_3,
                                                                SoundClip.LEVEL_COMPLETE_TROPHY
            });


            // COURSE is APP without JINGLE_APP_COMPLETE, so it has the chapter and course jingles
            // and neither the unit nor the app jingles.
            _SoundSets.Add(SoundSet.COURSE, new List<SoundClip> { SoundClip.CORRECT_HIT_1,
                                                                SoundClip.CORRECT_HIT_2,
                                                                SoundClip.CORRECT_HIT_3,
                                                                SoundClip.CORRECT_HIT_4,
                                                                SoundClip.CORRECT_HIT_5,
                                                                SoundClip.CORRECT_HIT_6,
                                                                SoundClip.CORRECT_HIT_7,
                                                                SoundClip.CORRECT_HIT_8,
                                                                SoundClip.LAST_CORRECT_ANSWER,
                                                                SoundClip.DUD,
                                                                SoundClip.WALL_BOUNCE_1,
                                                                SoundClip.WALL_BOUNCE_2,
                                                                SoundClip.JINGLE_CHAPTER_COMPLETE,
                                                                SoundClip.JINGLE_COURSE_COMPLETE,
                                                                SoundClip.STAMP_1,
                                                                SoundClip.STAMP_2,
                                                                SoundClip.STAMP_3,
                                                                SoundClip.LEVEL_COMPLETE_TROPHY
            });


            // CHAPTER keeps only the chapter jingle among the jingles.
            _SoundSets.Add(SoundSet.CHAPTER, new List<SoundClip> { SoundClip.CORRECT_HIT_1,
                                                                SoundClip.CORRECT_HIT_2,
                                                                SoundClip.CORRECT_HIT_3,
                                                                SoundClip.CORRECT_HIT_4,
                                                                SoundClip.CORRECT_HIT_5,
                                                                SoundClip.CORRECT_HIT_6,
                                                                SoundClip.CORRECT_HIT_7,
                                                                SoundClip.CORRECT_HIT_8,
                                                                SoundClip.LAST_CORRECT_ANSWER,
                                                                SoundClip.DUD,
                                                                SoundClip.WALL_BOUNCE_1,
                                                                SoundClip.WALL_BOUNCE_2,
                                                                SoundClip.JINGLE_CHAPTER_COMPLETE,
                                                                SoundClip.STAMP_1,
                                                                SoundClip.STAMP_2,
                                                                SoundClip.STAMP_3,
                                                                SoundClip.LEVEL_COMPLETE_TROPHY
            });

            // UNIT keeps the unit jingles and none of the chapter, course or app jingles.
            _SoundSets.Add(SoundSet.UNIT, new List<SoundClip> { SoundClip.CORRECT_HIT_1,
                                                                SoundClip.CORRECT_HIT_2,
                                                                SoundClip.CORRECT_HIT_3,
                                                                SoundClip.CORRECT_HIT_4,
                                                                SoundClip.CORRECT_HIT_5,
                                                                SoundClip.CORRECT_HIT_6,
                                                                SoundClip.CORRECT_HIT_7,
                                                                SoundClip.CORRECT_HIT_8,
                                                                SoundClip.LAST_CORRECT_ANSWER,
                                                                SoundClip.DUD,
                                                                SoundClip.WALL_BOUNCE_1,
                                                                SoundClip.WALL_BOUNCE_2,
                                                                SoundClip.JINGLE_UNIT_COMPLETE,
                                                                SoundClip.JINGLE_UNIT_COMPLETE_WITH_TROPHY,
                                                                SoundClip.STAMP_1,
                                                                SoundClip.STAMP_2,
                                                                SoundClip.STAMP_3,
                                                                SoundClip.LEVEL_COMPLETE_TROPHY
            });
            // Assigned last, once all five sets are complete.
            SoundSets = _SoundSets;
        }

    }

}
