using System;

namespace Welrotec.Web.Logic.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Integer division maps months 1-3, 4-6, 7-9 and 10-12 to quarters 1-4. The year is kept,
        /// the time of day is dropped, and Kind becomes Unspecified.
        /// </summary>
        public static DateTime GetFirstDateOfTheQuarterByDate(DateTime date)
        {
            // Formula:
            // 1 = (1 - 1) / 3 + 1 = 1 // Q1 = (monthsInQ1 - 1) / 3 + 1 = 1 --> 3*1 - 2 =  1
            // 2 = (2 - 1) / 3 + 1 = 1 // Q1 = (monthsInQ1 - 1) / 3 + 1 = 1 --> 3*1 - 2 =  1
            // 3 = (3 - 1) / 3 + 1 = 1 // Q1 = (monthsInQ1 - 1) / 3 + 1 = 1 --> 3*1 - 2 =  1
            // 4 = (4 - 1) / 3 + 1 = 2 // Q2 = (monthsInQ2 - 1) / 3 + 1 = 2 --> 3*2 - 2 =  4
            // 5 = (5 - 1) / 3 + 1 = 2 // Q2 = (monthsInQ2 - 1) / 3 + 1 = 2 --> 3*2 - 2 =  4
            // 6 = (6 - 1) / 3 + 1 = 2 // Q2 = (monthsInQ2 - 1) / 3 + 1 = 2 --> 3*2 - 2 =  4
            // 7 = (7 - 1) / 3 + 1 = 3 // Q3 = (monthsInQ3 - 1) / 3 + 1 = 3 --> 3*3 - 2 =  7
            // 8 = (8 - 1) / 3 + 1 = 3 // Q3 = (monthsInQ3 - 1) / 3 + 1 = 3 --> 3*3 - 2 =  7
            // 9 = (9 - 1) / 3 + 1 = 3 // Q3 = (monthsInQ3 - 1) / 3 + 1 = 3 --> 3*3 - 2 =  7
            //10 = (10- 1) / 3 + 1 = 4 // Q4 = (monthsInQ4 - 1) / 3 + 1 = 4 --> 3*4 - 2 = 10
            //11 = (11- 1) / 3 + 1 = 4 // Q4 = (monthsInQ4 - 1) / 3 + 1 = 4 --> 3*4 - 2 = 10
            //12 = (12- 1) / 3 + 1 = 4 // Q4 = (monthsInQ4 - 1) / 3 + 1 = 4 --> 3*4 - 2 = 10

            var quarter = ((date.Month - 1) / 3) + 1;

            // Examples:
            // Q1 = 3*1 - 2 = 1
            // Q2 = 3*2 - 2 = 4
            // Q3 = 3*3 - 2 = 7
            // Q4 = 3*4 - 2 = 10
            return new DateTime(date.Year, (3 * quarter) - 2, 1);
        }
    }
}
