using System.Collections.Generic;

using DraneRex.Shared.Data;

namespace DraneRex.Shared.Audio
{
    public static class TextTools
    {
        // This will only support a small range of homonymns
        public static Dictionary<string, string> Homophones = new Dictionary<string, string>
        {
            { "to", "two" },
        };
    }
}
