// Stand-in for the OpenMI development support library (org.OpenMI.DevelopmentSupport): conversion between
// Gregorian dates and modified Julian dates.
namespace org.OpenMI.DevelopmentSupport
{
    using System;

    /// <summary>
    /// A modified Julian date is the number of days, with the fraction of the day, since 1858-11-17 00:00.
    /// </summary>
    public class CalendarConverter
    {
        #region fields
        private static readonly DateTime m_modifiedJulianEpoch = new DateTime(1858, 11, 17, 0, 0, 0);
        #endregion

        #region public methods
        public static double Gregorian2ModifiedJulian(DateTime gregorianDate)
        {
            return (gregorianDate - m_modifiedJulianEpoch).TotalDays;
        }

        /// <summary>
        /// The result is rounded to the millisecond, which undoes the rounding of the day fraction.
        /// </summary>
        public static DateTime ModifiedJulian2Gregorian(double modifiedJulianDate)
        {
            return m_modifiedJulianEpoch.AddDays(modifiedJulianDate);
        }
        #endregion
    }
}
