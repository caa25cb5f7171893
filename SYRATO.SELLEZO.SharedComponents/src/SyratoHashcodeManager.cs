namespace SYRATO.SELLEZO.SharedComponents_
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SYRATO.LicensingContracts_;
    using SYRATO.SELLEZO.OperationContracts_.Shared;

    public class SyratoHashcodeManager : ISyratoHashcodeManager
    {
        private const string VcsProductName = "VCS";

        /// <summary>
        /// Upper-cases every product list in place on the passed objects, then keeps each hashcode
        /// in which any Neuanlage or Update list names VCS or names a product missing from
        /// Products.
        /// </summary>
        public IReadOnlyList<SyratoHashcode> SyratoHashcodesToCheck(IReadOnlyList<SyratoHashcode> syratoHashcodes)
        {
            var hashcodeList = new List<SyratoHashcode>();

            // ToList forces the upper-casing of all items before any check, so later comparisons
            // against the upper-case VCS constant and Products are case-insensitive.
            foreach (var hashcode in syratoHashcodes.Select(x =>
                     {
                         x.Products = x.Products.ToList().ConvertAll(y => y.ToUpper());
                         x.NeuanlageAuftrag = x.NeuanlageAuftrag.ToList().ConvertAll(y => y.ToUpper());
                         x.NeuanlageFahrzeug = x.NeuanlageFahrzeug.ToList().ConvertAll(y => y.ToUpper());
                         x.NeuanlageAdresse = x.NeuanlageAdresse.ToList().ConvertAll(y => y.ToUpper());
                         x.UpdateAuftrag = x.UpdateAuftrag.ToList().ConvertAll(y => y.ToUpper());
                         x.UpdateFahrzeug = x.UpdateFahrzeug.ToList().ConvertAll(y => y.ToUpper());
                         x.UpdateAdresse = x.UpdateAdresse.ToList().ConvertAll(y => y.ToUpper());
                         return x;
                     }).ToList())
            {
                // The else-if chain adds each hashcode at most once, even when several lists
                // match.
                if (hashcode.NeuanlageAuftrag.Any(neuanlageAuftragProduct =>
                    /* CALTEZA//VCS is not in the requestes products =>  CALTEZA//.. is requested but VCS is not  => Add to list*/
                    neuanlageAuftragProduct == VcsProductName || !hashcode.Products.Contains(neuanlageAuftragProduct)))
                {
                    hashcodeList.Add(hashcode);
                }
                else if (hashcode.NeuanlageFahrzeug.Any(neuanlageFahrzeugProduct =>
                    /* CALTEZA//VCS is not in the requestes products =>  CALTEZA//.. is requested but VCS is not  => Add to list*/
                    neuanlageFahrzeugProduct == VcsProductName || !hashcode.Products.Contains(neuanlageFahrzeugProduct)))
                {
                    hashcodeList.Add(hashcode);
                }
                else if (hashcode.NeuanlageAdresse.Any(neuanlageAdresseProduct =>
                    /* CALTEZA//VCS is not in the requestes products =>  CALTEZA//.. is requested but VCS is not  => Add to list*/
                    neuanlageAdresseProduct == VcsProductName || !hashcode.Products.Contains(neuanlageAdresseProduct)))
                {
                    hashcodeList.Add(hashcode);
                }
                else if (hashcode.UpdateAuftrag.Any(updateAuftrag =>
                    /* CALTEZA//VCS is not in the requestes products =>  CALTEZA//.. is requested but VCS is not  => Add to list*/
                    updateAuftrag == VcsProductName || !hashcode.Products.Contains(updateAuftrag)))
                {
                    hashcodeList.Add(hashcode);
                }
                else if (hashcode.UpdateFahrzeug.Any(updateFahrzeug =>
                    /* CALTEZA//VCS is not in the requestes products =>  CALTEZA//.. is requested but VCS is not  => Add to list*/
                    updateFahrzeug == VcsProductName || !hashcode.Products.Contains(updateFahrzeug)))
                {
                    hashcodeList.Add(hashcode);
                }
                else if (hashcode.UpdateAdresse.Any(updateAdresse =>
                    /* CALTEZA//VCS is not in the requestes products =>  CALTEZA//.. is requested but VCS is not  => Add to list*/
                    updateAdresse == VcsProductName || !hashcode.Products.Contains(updateAdresse)))
                {
                    hashcodeList.Add(hashcode);
                }
            }

            return hashcodeList;
        }
    }
}
