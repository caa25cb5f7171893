/*
 * Damage coverage kinds, marked obsolete as a duplicate of KindOfDamage, so any use draws an
 * obsolete warning; the values are fixed negatives.
 */
using System;
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    [Obsolete("Duplikat von KindOfDamage")]
    public enum JobKindOfDamage
    {
        [Description("Unbekannt")]
        Unkown = 0,

        [Description("Haftpflicht")]
        Liability = -285,

        [Description("Teilkasko")]
        PartInsurance = -284,

        [Description("Vollkasko")]
        ComprehensiveCoverage = -704,

        [Description("Selbstzahler")]
        DirectPayer = -1066
    }
}
