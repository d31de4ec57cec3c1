using System;

namespace NewPocketControls
{
    /// <summary>
    /// Splits a duration in seconds into the units named in a format pattern; the largest unit
    /// present takes the whole remainder above it, e.g. 3725 s with only hours and minutes gives 1
    /// h 2 min.
    /// </summary>
    public static class ConvertTime
    {
        /// <summary>
        /// Converts value according to a specified format
        /// </summary>
        public static string ConvertValue(string _format, Int64 _value)
        {
            int[] index = new int[] { -1, -1, -1, -1 };



            // Unit letters are matched anywhere in the pattern, so a letter inside literal text
            // also counts as that unit, save the day letter of the word for seconds.
            index[0] = _format.IndexOf("д");
            index[1] = _format.IndexOf("ч");
            index[2] = _format.IndexOf("м");
            index[3] = _format.IndexOf("с");
            // A day letter after the seconds letter is part of the word for seconds ("секунд").
            if (index[3] > -1 && index[0] > index[3])
                index[0] = -1;


            // Each branch passes only as many arguments as it assumes placeholders; a pattern with
            // a higher placeholder index than that makes String.Format throw FormatException.
            if (index[0] > -1) // дни
            {
                long days = _value / (86400);
                long hours = (_value - days * 86400) / 3600;
                long mins = (_value - days * 86400 - hours * 3600) / 60;
                long secs = _value - days * 86400 - hours * 3600 - mins * 60;
                // если есть часы,минуты и секунды  {0} д  {1} ч  {2} м  {3} с
                if (index[1] > -1 && index[2] > -1 && index[3] > -1)
                {
                    // Example: 90061 s gives 1 d 1 h 1 min 1 s.
                    return String.Format(_format, days, hours, mins, secs);
                }
                else // в противном случае
                if (index[1] > -1 && index[2] > -1) // {0} д  {1} ч  {2} м
                {
                    return String.Format(_format, days, hours, mins);
                }
                else
                    if (index[1] > -1) // {0} д  {1} ч
                    {
                        // Without minutes, leftover minutes and seconds are dropped, not rounded.
                        return String.Format(_format, days, hours);
                    }
                    else // {0} д 
                    {
                        return String.Format(_format, days);
                    }


            }
            else // часы
            if (index[1] > -1)
            {
                long hours = _value / 3600;
                long mins = (_value - hours * 3600) / 60;
                long secs = _value - hours * 3600 - mins * 60;
                // если есть и минуты и секунды
                if (index[2] > -1 && index[3] > -1) // {0} ч  {1} минут  {2} секунд
                {
                    return String.Format(_format, hours, mins, secs);
                } // если есть минуты
                else if (index[2] > -1) // {0} ч  {1} минут
                {
                    return String.Format(_format, hours, mins);
                } // если есть одни часы
                else // {0} ч
                {
                    return String.Format(_format, hours);
                }
            }
            else // минуты
                if (index[2] > -1)
                {
                    long mins = _value / 60;
                    long secs = _value - mins * 60;
                    if (index[3] > -1) // {0} минут  {1} секунд
                    {
                        return String.Format(_format, mins, secs);
                    }
                    else // {0} минут
                    {
                        return String.Format(_format, mins);
                    }
                }
                else // секунды
                {
                    // With no unit letter, the raw seconds are formatted as they are.
                    return String.Format(_format, _value); // {0} секунд
                }

        }
    }
}
