/*
 * Extends the software-release parameters with a build date and an optional release date for
 * AddProductRelease.
 */
using System;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class ProductReleaseParam : SoftwareReleaseParam
    {
        public DateTime BuildDate { get; set; }
        public DateTime? ReleaseDate { get; set; }
    }
}
