/*
 * Reminder lead times whose integer value is the number of minutes, so casting a member to int
 * gives minutes directly. None is 0 and means no reminder.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum ReminderTime
    {
        [Description("keine Erinnerung")]
        None = 0,

        [Description("5 Minuten")]
        Minutes5 = 5,

        [Description("10 Minuten")]
        Minutes10 = 10,

        [Description("15 Minuten")]
        Minutes15 = 15,

        [Description("30 Minuten")]
        Minutes30 = 30,

        [Description("1 Stunde")]
        Hour1 = 60,

        [Description("2 Stunden")]
        Hour2 = 120,

        [Description("3 Stunden")]
        Hour3 = 180,

        [Description("4 Stunden")]
        Hour4 = 240,

        [Description("5 Stunden")]
        Hour5 = 300,

        [Description("6 Stunden")]
        Hour6 = 360,

        [Description("7 Stunden")]
        Hour7 = 420,

        [Description("8 Stunden")]
        Hour8 = 480,

        [Description("9 Stunden")]
        Hour9 = 540,

        [Description("10 Stunden")]
        Hour10 = 600,

        [Description("11 Stunden")]
        Hour11 = 660,

        [Description("12 Stunden")]
        Hour12 = 720,

        /// <summary>
        /// One day is 24 × 60 = 1440 minutes, and each further day adds 1440, so Day8 is 8 × 1440 =
        /// 11520.
        /// </summary>
        [Description("1 Tag")]
        Day1 = 1440,

        [Description("2 Tage")]
        Day2 = 2880,

        [Description("3 Tage")]
        Day3 = 4320,

        [Description("4 Tage")]
        Day4 = 5760,

        [Description("5 Tage")]
        Day5 = 7200,

        [Description("6 Tage")]
        Day6 = 8640,

        [Description("7 Tage")]
        Day7 = 10080,

        [Description("8 Tage")]
        Day8 = 11520,

        /// <summary>
        /// Two weeks are 14 × 1440 = 20160 minutes. Only the listed lead times are members, so a
        /// count such as 90 minutes casts to an undefined value.
        /// </summary>
        [Description("2 Wochen")]
        Week2 = 20160
    }
}
