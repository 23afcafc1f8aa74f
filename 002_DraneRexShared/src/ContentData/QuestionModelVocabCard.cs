/*
 * Models one vocabulary card whose image layout arrives as raw semicolon-delimited config strings
 * for images, scales, X, Y and rotation. Each string is parsed into a cached list the first time
 * its property is read. GetCSVLine writes the card back out as one row that matches
 * ExportCsvHeader, reading from those lists, so a list assigned through a setter replaces what the
 * config string would have given. Type and part-of-speech codes map to enums with fallbacks, and
 * the editable flag converts between a "0"/"1" string and a bool.
 */
using DraneRex.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;


namespace DraneRex.Shared.ContentData
{
    public class QuestionModelVocabCard
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public string SpokenText { get; set; }
        public string PartSpeech { get; set; }

        public string CfgImages { get; set; }
        public string CfgScales { get; set; }
        public string CfgX { get; set; }
        public string CfgY { get; set; }
        public string CfgRotation { get; set; }
        public string CfgType { get; set; }
        public string CfgEditable { get; set; }


        /// <summary>
        /// Columns follow ExportCsvHeader in order: key, display text, pronounced text, part of
        /// speech, images, the four numeric lists, an empty template column and the editable flag.
        /// The pronounced column is left empty when the spoken text equals the display text.
        /// </summary>
        public string GetCSVLine()
        {
            var line = this.Key + "," + this.DisplayText;
            line += (this.DisplayText != this.SpokenText) ? "," + this.SpokenText : "," + string.Empty; ;
            line += ( "," + this.PartSpeech + ",");
            // A cell holding more than one value is wrapped in double quotes, and its values are
            // separated by line feeds (char 10). This keeps several entries inside one CSV field,
            // while a single-value cell stays unquoted.
            if (ImageList.Count > 1) { line += "\"";}
            for (int I=0; I < ImageList.Count;I++) {
                line += ImageList[I];
                line += (I < ImageList.Count - 1 ? Convert.ToChar(10).ToString() : string.Empty); ;
            }
            if (ImageList.Count > 1) { line += "\""; }


            // The four float lists are written in header order. Each value is rounded to three
            // decimals and formatted with the invariant culture, so the decimal separator is '.',
            // e.g. 0.12345 is written as 0.123.
            var list = new List<float>[] { this.ScaleList, this.XList, this.YList, this.RotationList };
            for (int c = 0; c < list.Length; c++)
            {
                line += ",";
                if (list[c].Count > 1) { line += "\""; }
                for (int o = 0; o < list[c].Count; o++)
                {
                    line += Math.Round(list[c][o],3).ToString(CultureInfo.InvariantCulture);
                    line += (o < list[c].Count - 1 ? Convert.ToChar(10).ToString() : string.Empty); ;
                }
                if (list[c].Count > 1) { line += "\""; }
            }


            line += ",,"; ;   //TYPE column - but not in use at the moment

            //EDITABLE
            line += (this.CfgEditable == "1" ? "1" : string.Empty) ;



            return line;
        }


        /// <summary>
        /// Parses each token from StringHelper.TokenSplit as a float with the invariant culture, so
        /// "0.5" reads the same under any locale. A token that is not a number makes float.Parse
        /// throw.
        /// </summary>
        static List<float> TokenisedFloatsAsStringsToFloatList(string s, char delimiter)
        {
            var strList = StringHelper.TokenSplit(s, delimiter);
            var outList = new List<float>(strList.Length);
            for (int i = 0; i < strList.Length; i++)
            {
                outList.Add(float.Parse(strList[i], CultureInfo.InvariantCulture));
            }
            return outList;
        }

        /// <summary>
        /// These fields cache the parsed lists, and null means not yet parsed. Assigning null
        /// through a property makes the next read parse again from the config string.
        /// </summary>
        List<string> _imageList;
        List<float> _scaleList;
        List<float> _xList;
        List<float> _yList;
        List<float> _rotationList;
        /// <summary>
        /// Keep this header in step with the column order that GetCSVLine writes.
        /// </summary>
        public const string ExportCsvHeader = "Key,Display Word,Pronounced Word,Part of Speech,Images,Scales(dec of width),X(dec),Y(dec),Rotation,Template,Editable";

        /// <summary>
        /// Parsed on first read from CfgImages split on ';' and then cached. A later change to
        /// CfgImages is not seen while the cache is set.
        /// </summary>
        public List<string> ImageList { get { if (_imageList != null) { return _imageList; } _imageList = new List<string>(StringHelper.TokenSplit(CfgImages, ';')); return _imageList; } set { _imageList = value; } }
        /// <summary>
        /// The numeric lists follow the same rule: each is parsed on first read from its Cfg
        /// string, split on ';' and converted with TokenisedFloatsAsStringsToFloatList.
        /// </summary>
        public List<float> ScaleList { get { if (_scaleList != null) { return _scaleList; } _scaleList = TokenisedFloatsAsStringsToFloatList(CfgScales, ';'); return _scaleList; } set { _scaleList = value; } }
        public List<float> XList { get { if (_xList != null) { return _xList; } _xList = TokenisedFloatsAsStringsToFloatList(CfgX, ';'); return _xList; } set { _xList = value; } }
        public List<float> YList { get { if (_yList != null) { return _yList; } _yList = TokenisedFloatsAsStringsToFloatList(CfgY, ';'); return _yList; } set { _yList = value; } }
        public List<float> RotationList { get { if (_rotationList != null) { return _rotationList; } _rotationList = TokenisedFloatsAsStringsToFloatList(CfgRotation, ';'); return _rotationList; } set { _rotationList = value; } }


        public VocabImageConfigType VocabImageConfig
        {
            get
            {
                // A null or unrecognised CfgType falls through to the default case and gives
                // SINGLE.
                switch (this.CfgType)
                {
                    case "CYCLED":
                        return VocabImageConfigType.CYCLED;
                    case "COMPOSITE":
                        return VocabImageConfigType.COMPOSITE;
                    default:
                        return VocabImageConfigType.SINGLE;
                }
            }
        }


        public PartOfSpeech PartOfSpeech
        {
            get
            {
                // A null or unknown code falls back to NOUN, the same result as "n".
                switch (this.PartSpeech)
                {
                    case "pron":
                        return PartOfSpeech.PRONOUN;
                    case "adj":
                        return PartOfSpeech.ADJECTIVE;
                    case "v":
                        return PartOfSpeech.VERB;
                    case "n":
                        return PartOfSpeech.NOUN;
                    case "adv":
                        return PartOfSpeech.ADVERB;
                    case "prep":
                        return PartOfSpeech.PREPOSITION;
                    default:
                        return PartOfSpeech.NOUN;
                }
            }
        }


        /// <summary>
        /// Only "0" reads as not editable, so a null or empty CfgEditable reads as true.
        /// GetCSVLine, however, writes the flag only when the string is exactly "1".
        /// </summary>
        public bool IsEditable { get { return this.CfgEditable == "0" ? false : true; } set { this.CfgEditable = (value ? "1" : "0"); } }
   


    }
}
