/*
 * Combinations of a job's additional services, encoded in decimal digits and exposed to COM under
 * a fixed GUID. The ones digit is 1 when direct reception applies. The tens digit picks 1 for
 * rental car, 2 for fetch-and-bring, 3 for both, or 4 for waits. The hundreds digit is 1 when a
 * rental car is booked. For example, 121 means direct reception, fetch-and-bring and a booked
 * rental car. These are not bit flags, so test the parts with arithmetic such as value % 10 == 1,
 * not with bitwise AND.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
    [ComVisible(true)]
    [Guid("0858DB0F-EDA6-43BB-9D56-46F70E779B58")]
    public enum JobAdditionalState
    {
        /// <summary>
        /// DispId numbers are separate from the enum values, so one cannot be derived from the
        /// other.
        /// </summary>
        [DispId(1)]
        [Description("Keine Zusatzleistung")]
        None = 0,

        [DispId(2)]
        [Description("Direktannahme")]
        DirectReception = 1,

        [DispId(3)]
        [Description("Ersatzwagen")]
        RentalCar = 10,

        [DispId(4)]
        [Description("Direktannahme und Ersatzwagen")]
        DirectReceptionAndRentalCar = 11,

        [DispId(5)]
        [Description("Hol-Bringservice")]
        FetchBringService = 20,

        [DispId(6)]
        [Description("Direktannahme und Hol-Bringservice")]
        DirectReceptionAndFetchBringService = 21,

        [DispId(7)]
        [Description("Hol-Bringservice und Ersatzwagen")]
        FetchBringServiceAndRentalCar = 30,

        [DispId(8)]
        [Description("Direktannahme und Hol-Bringservice und Ersatzwagen")]
        DirectReceptionAndFetchBringServiceAndRentalCar = 31,

        [DispId(9)]
        [Description("Wartet")]
        Waits = 40,

        [DispId(10)]
        [Description("Direktannahme und Wartet")]
        DirectReceptionAndWaits = 41,

        /// <summary>
        /// A booked rental car sets the hundreds digit; 110 combines the booking with the rental
        /// car additional service in the tens digit.
        /// </summary>
        [DispId(11)]
        [Description("Ersatzwagen gebucht")]
        RentalCarBooked = 100,

        [DispId(12)]
        [Description("Ersatzwagen gebucht und ZL Ersatzwagen")]
        RentalCarBookedAndRentalCar = 110,

        [DispId(13)]
        [Description("Direktannahme und Ersatzwagen gebucht")]
        DirectReceptionAndRentalCarBooked = 101,

        [DispId(14)]
        [Description("Direktannahme und Ersatzwagen gebucht und ZL Ersatzwagen")]
        DirectReceptionAndRentalCarBookedAndRentalCar = 111,

        [DispId(15)]
        [Description("Hol-Bringservice und Ersatzwagen gebucht")]
        FetchBringServiceAndRentalCarBooked = 120,

        [DispId(15)]
        [Description("Hol-Bringservice und Ersatzwagen gebucht und ZL Ersatzwagen")]
        FetchBringServiceAndRentalCarBookedAndRentalCar = 130,

        [DispId(16)]
        [Description("Direktannahme und Hol-Bringservice und Ersatzwagen gebucht")]
        DirectReceptionAndFetchBringServiceAndRentalCarBooked = 121,

        [DispId(17)]
        [Description("Direktannahme und Hol-Bringservice und Ersatzwagen gebucht und ZL Ersatzwagen")]
        DirectReceptionAndFetchBringServiceAndRentalCarBookedAndRentalCar = 131
    }
}
