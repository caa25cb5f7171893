/*
 * Defines a COM-visible enum of vehicle categories in which each member pairs a negative numeric
 * code with a VehicleType attribute holding two strings: a group name shared by a block of members
 * (LKW, Anhänger, Motorrad, PKW, WOMO, Bus, Boot) and a label for the member. Only NotSpecified is
 * zero, and it carries two empty strings. The numbers carry no group of their own, and several
 * blocks are not numbered in declaration order, so the group has to come from the attribute rather
 * than from a value range.
 */
using System;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Vehicle
{
    /// <summary>
    /// The fixed Guid gives COM clients a stable identity for this enum, and the member values are
    /// what cross that boundary. Changing either one changes what COM callers, and any values
    /// stored as numbers, refer to.
    /// </summary>
    [Guid("7DA1CCCB-82C2-45DA-A281-78D5E1F082F7"), ComVisible(true)]
    public enum VehicleCategory
    {
        /// <summary>
        /// Zero is the default for any VehicleCategory field that was never assigned, so such a
        /// field reads as NotSpecified. Both of its attribute strings are empty.
        /// </summary>
        [VehicleType("", "")]
        NotSpecified = 0,

        // LKW
        [VehicleType("LKW", "2-Seitenkipper")]
        LkwZweiSeitenkipper = -355,

        /// <summary>
        /// The LKW block runs without gaps from -355 to -405 in declaration order: ZweiSeitenkipper
        /// is -355, DreiSeitenkipper is -356, and so on down to Wechselsystem at -405.
        /// </summary>
        [VehicleType("LKW", "3-Seitenkipper")]
        LkwDreiSeitenkipper = -356,

        [VehicleType("LKW", "Abschleppwagen")]
        LkwAbschleppwagen = -357,

        [VehicleType("LKW", "Absetzkipper")]
        LkwAbsetzkipper = -358,

        [VehicleType("LKW", "Ackerschlepper")]
        LkwAckerschlepper = -359,

        [VehicleType("LKW", "Auflieger")]
        LkwAuflieger = -360,

        [VehicleType("LKW", "Autokran")]
        LkwAutokran = -361,

        [VehicleType("LKW", "Autotransporter")]
        LkwAutotransporter = -362,

        /// <summary>
        /// Member names mix two spellings. Some keep umlauts (Geräte, Geländewagen, Überlandbus)
        /// and others transliterate them (Getraenke, Kuehl, Muell), so Enum.Parse and ToString must
        /// match each identifier exactly as written.
        /// </summary>
        [VehicleType("LKW", "Baufahrzeuge und Geräte")]
        LkwBaufahrzeugeUndGeräte = -363,

        [VehicleType("LKW", "Betonmischer")]
        LkwBetonmischer = -364,

        [VehicleType("LKW", "Doppelkabine")]
        LkwDoppelkabine = -365,

        [VehicleType("LKW", "Ersatzteile und Zubehör")]
        LkwErsatzteileUndZubehör = -366,

        [VehicleType("LKW", "Fahrgestelle")]
        LkwFahrgestelle = -367,

        [VehicleType("LKW", "Getränkeaufbau")]
        LkwGetraenkeaufbau = -368,

        [VehicleType("LKW", "Getränkefahrzeug")]
        LkwGetraenkefahrzeug = -369,

        [VehicleType("LKW", "Hakenabroller")]
        LkwHakenabroller = -370,

        [VehicleType("LKW", "Hinterkipper")]
        LkwHinterkipper = -371,

        [VehicleType("LKW", "Hubarbeitsbühne")]
        LkwHubarbeitsbuehne = -372,

        [VehicleType("LKW", "Kasten")]
        LkwKasten = -373,

        [VehicleType("LKW", "Kastenwagen hoch")]
        LkwKastenwagenHoch = -374,

        [VehicleType("LKW", "Kastenwagen hoch + lang")]
        LkwKastenwagenHochLang = -375,

        [VehicleType("LKW", "Kastenwagen lang")]
        LkwKastenwagenLang = -376,

        [VehicleType("LKW", "Kipper")]
        LkwKipper = -377,

        [VehicleType("LKW", "Koffer")]
        LkwKoffer = -378,

        /// <summary>
        /// The label "Kombi" also appears under PKW with -300, and "Reisebus", "Stadtbus" and
        /// "Sonstige" appear again under Bus with other values. A label is therefore unique only
        /// together with its group string.
        /// </summary>
        [VehicleType("LKW", "Kombi")]
        LkwKombi = -379,

        [VehicleType("LKW", "Kombi mit Bestuhlung")]
        LkwKombiMitBestuhlung = -380,

        [VehicleType("LKW", "Kombi mit Teilverglasung")]
        LkwKombiMitTeilverglasung = -381,

        [VehicleType("LKW", "Kommunalfahrzeug")]
        LkwKommunalfahrzeug = -382,

        [VehicleType("LKW", "Kühlfahrzeug")]
        LkwKuehlfahrzeug = -383,

        [VehicleType("LKW", "Landmaschinen")]
        LkwLandmaschinen = -384,

        /// <summary>
        /// LkwAnhaenger has the group string LKW, not Anhänger, even though its label names a
        /// trailer.
        /// </summary>
        [VehicleType("LKW", "Lkw - Anhänger")]
        LkwAnhaenger = -385,

        [VehicleType("LKW", "Minibagger")]
        LkwMinibagger = -386,

        [VehicleType("LKW", "Müllfahrzeuge")]
        LkwMuellfahrzeuge = -387,

        [VehicleType("LKW", "Plane")]
        LkwPlane = -388,

        [VehicleType("LKW", "Pritsche")]
        LkwPritsche = -389,

        [VehicleType("LKW", "Pritsche Jumbo")]
        LkwPritscheJumbo = -390,

        [VehicleType("LKW", "Radlader")]
        LkwRadlader = -391,

        [VehicleType("LKW", "Raupe")]
        LkwRaupe = -392,

        [VehicleType("LKW", "Reisebus")]
        LkwReisebus = -393,

        [VehicleType("LKW", "Rettungswagen")]
        LkwRettungswagen = -394,

        [VehicleType("LKW", "Sattelzugmaschine")]
        LkwSattelzugmaschine = -395,

        [VehicleType("LKW", "Siloaufbau")]
        LkwSiloaufbau = -396,

        [VehicleType("LKW", "Sonstige")]
        LkwSonstige = -397,

        [VehicleType("LKW", "Stadtbus")]
        LkwStadtbus = -398,

        [VehicleType("LKW", "Stapler")]
        LkwStapler = -399,

        [VehicleType("LKW", "Tankwagen")]
        LkwTankwagen = -400,

        [VehicleType("LKW", "Transportmischer")]
        LkwTransportmischer = -401,

        [VehicleType("LKW", "Unimog")]
        LkwUnimog = -402,

        [VehicleType("LKW", "Verkaufswagen")]
        LkwVerkaufswagen = -403,

        [VehicleType("LKW", "Viehtransporter")]
        LkwViehtransporter = -404,

        [VehicleType("LKW", "Wechselsystem")]
        LkwWechselsystem = -405,

        // Anhänger
        [VehicleType("Anhänger", "1-Achs Auflieger")]
        AnhaengerEinAchsAuflieger = -523,

        /// <summary>
        /// The Anhänger values are not in declaration order: 1-Achs Auflieger is -523 while 2-Achs
        /// Anhänger is -519. Taken together, the block still fills -516 through -526 with no gaps.
        /// </summary>
        [VehicleType("Anhänger", "2-Achs Anhänger")]
        AnhaengerZweiAchsAnhaenger = -519,

        [VehicleType("Anhänger", "2-Achs Auflieger")]
        AnhaengerZweiAchsAuflieger = -524,

        [VehicleType("Anhänger", "3-Achs Anhänger")]
        AnhaengerDreiAchsAnhaenger = -520,

        [VehicleType("Anhänger", "3-Achs Auflieger")]
        AnhaengerDreiAchsAuflieger = -525,

        [VehicleType("Anhänger", "Anhänger")]
        AnhaengerAnhaenger = -516,

        [VehicleType("Anhänger", "Auflieger")]
        AnhaengerAuflieger = -517,

        [VehicleType("Anhänger", "Pkw-Anhänger")]
        AnhaengerPkwAnhaenger = -526,

        [VehicleType("Anhänger", "Tandemanhänger")]
        AnhaengerTandemAnhaenger = -521,

        [VehicleType("Anhänger", "Tieflader")]
        AnhaengerTieflader = -518,

        [VehicleType("Anhänger", "Tieflader-Anhänger")]
        AnhaengerTiefladerAnhaenger = -522,

        // Motorrad
        [VehicleType("Motorrad", "Custom Bike")]
        MotorradCustomBike = -633,

        [VehicleType("Motorrad", "Leichtkraftrad")]
        MotorradLeichtkraftrad = -634,

        [VehicleType("Motorrad", "Moped/Mokick")]
        MotorradMopedMokick = -635,

        [VehicleType("Motorrad", "Motorrad")]
        MotorradMotorrad = -636,

        [VehicleType("Motorrad", "Quads / ATV")]
        MotorradQuadsAtv = -637,

        [VehicleType("Motorrad", "Roller/Scooter")]
        MotorradRollerScooter = -638,

        [VehicleType("Motorrad", "Seitenwagen")]
        MotorradSeitenwagen = -639,

        /// <summary>
        /// Trike, at -690, lies outside the -633 to -639 run that the other Motorrad members fill.
        /// </summary>
        [VehicleType("Motorrad", "Trike")]
        MotorradTrike = -690,

        // PKW
        [VehicleType("PKW", "Cabrio/Roadster")]
        PkwCabrioRoadster = -297,

        [VehicleType("PKW", "Geländewagen")]
        PkwGeländewagen = -298,

        [VehicleType("PKW", "Kleintransporter/Pickup")]
        PkwKleintransporterPickup = -299,

        /// <summary>
        /// Kleinwagen is declared between -299 and -300 but holds -305, one below Van/Kleinbus at
        /// -304. The PKW block still fills -297 to -305.
        /// </summary>
        [VehicleType("PKW", "Kleinwagen")]
        PkwKleinwagen = -305,

        [VehicleType("PKW", "Kombi")]
        PkwKombi = -300,

        [VehicleType("PKW", "Kompakt")]
        PkwKompakt = -301,

        [VehicleType("PKW", "Limousine")]
        PkwLimousine = -302,

        [VehicleType("PKW", "Sportwagen/Coupé")]
        PkwSportwagenCoupe = -303,

        [VehicleType("PKW", "Van/Kleinbus")]
        PkwVanKleinbus = -304,

        // WOMO
        [VehicleType("WOMO", "Alkoven")]
        WomoAlkoven = -577,

        /// <summary>
        /// The WOMO members run from -577 to -582 in declaration order.
        /// </summary>
        [VehicleType("WOMO", "Integrierter")]
        WomoIntegrierter = -578,

        [VehicleType("WOMO", "Kastenwagen")]
        WomoKastenwagen = -579,

        [VehicleType("WOMO", "Teilintegrierter")]
        WomoTeilintegrierter = -580,

        [VehicleType("WOMO", "Wohnmobil")]
        WomoWohnmobil = -581,

        [VehicleType("WOMO", "Wohnwagen")]
        WomoWohnwagen = -582,

        // Bus
        [VehicleType("Bus", "Doppeldecker")]
        BusDoppeldecker = -456,

        [VehicleType("Bus", "Gelenkbus")]
        BusGelenkbus = -457,

        [VehicleType("Bus", "Kombi-Bus")]
        BusKombiBus = -458,

        /// <summary>
        /// The Bus members run from -456 to -465 in declaration order, apart from the LKW Reisebus
        /// and Stadtbus values.
        /// </summary>
        [VehicleType("Bus", "Linienbus")]
        BusLinienbus = -459,

        [VehicleType("Bus", "Minibus")]
        BusMinibus = -460,

        [VehicleType("Bus", "Niederflurbus")]
        BusNiederflurbus = -461,

        [VehicleType("Bus", "Reisebus")]
        BusReisebus = -462,

        [VehicleType("Bus", "Sonstige")]
        BusSonstige = -463,

        [VehicleType("Bus", "Stadtbus")]
        BusStadtbus = -464,

        [VehicleType("Bus", "Überlandbus")]
        BusÜberlandbus = -465,

        // Boot
        [VehicleType("Boot", "Bootsmotor")]
        BootBootsmotor = -819,

        [VehicleType("Boot", "Bootstrailer")]
        BootBootstrailer = -818,

        /// <summary>
        /// Bootszubehör is -862, well away from the -813 to -819 range that the other Boot members
        /// fill out of declaration order.
        /// </summary>
        [VehicleType("Boot", "Bootszubehör")]
        BootBootszubehoer = -862,

        [VehicleType("Boot", "Jetski")]
        BootJetski = -815,

        [VehicleType("Boot", "Kleinboot")]
        BootKleinboot = -816,

        [VehicleType("Boot", "Motorboot")]
        BootMotorboot = -813,

        [VehicleType("Boot", "Schlauchboot")]
        BootSchlauchboot = -817,

        [VehicleType("Boot", "Segelboot")]
        BootSegelboot = -814,

    }
}
