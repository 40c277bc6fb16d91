/*
 * Formats a number with its ordinal ending by choosing one of four GUI format strings from the
 * number's value.
 */
namespace Game
{
    public static class Ordinal
    {
        public static string Get(int number)
        {
            const int k_fallbackIndex = 434;
            const int k_firstIndex = 435;
            const int k_secondIndex = 436;
            const int k_thirdIndex = 437;
            const int lastDigit = 10;
            var index = k_fallbackIndex;

            // Numbers from 4 to 20 always use the fallback; outside that range the last digit
            // picks the first, second or third format, e.g. 22 gives 2 and the second format,
            // while 13 and 11 stay on the fallback.
            if (number < 4 || 20 < number)
            {
                switch (number % lastDigit)
                {
                    case 1:
                        index = k_firstIndex;
                        break;

                    case 2:
                        index = k_secondIndex;
                        break;

                    case 3:
                        index = k_thirdIndex;
                        break;
                }
            }

            return GuiStringTable.Format(index, number);
        }
    }
}
