using System.ComponentModel;

namespace SYRATO.Public.Enums.Vehicle
{
    /// <summary>
    /// Values 1 and 2 combine to 3 (HolderAndDriver), and from 4 upward the values are powers of
    /// two. The enum has no [Flags] attribute, though, so ToString gives a name only for exactly
    /// defined values.
    /// </summary>
    public enum Relationship
    {
        /// <summary>
        /// Undefined
        /// </summary>
        [Description("Keine Angabe")] NotSpecified = 0,

        /// <summary>
        /// OwnerHolder
        /// </summary>
        [Description("Halter")] Holder = 1,

        /// <summary>
        /// Driver
        /// </summary>
        [Description("Fahrer")] Driver = 2,

        /// <summary>
        /// HolderAndDriver
        /// </summary>
        [Description("Halter und Fahrer")] HolderAndDriver = 3,

        /// <summary>
        /// Bringer
        /// </summary>
        [Description("Überbringer")] Bringer = 4,

        /// <summary>
        /// ParkingSpace
        /// </summary>
        [Description("Stellplatz")] ParkingSpace = 8,

        /// <summary>
        /// RentCar
        /// </summary>
        [Description("Mietwagen")] RentCar = 32,

        /// <summary>
        /// Former Commission Vehicle
        /// </summary>
        [Description("ehemaliges Kommission Fahrzeug")]
        FormerCommissionVehicle = 128,

        /// <summary>
        /// New Car
        /// </summary>
        [Description("Neuwagen")] NewCar = 256,

        /// <summary>
        /// Leasingbank
        /// </summary>
        [Description("Leasingbank")] LeasingBank = 1024
    }
}
