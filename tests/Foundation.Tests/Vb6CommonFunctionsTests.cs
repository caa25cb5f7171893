using System;
using CommonSharedCode.CommonClasses;
using SYRATO.Vb6Foundation.CommonFunctions_;
using SYRATO.Vb6Foundation.DataContracts.GetCleanPartNumber;
using Xunit;
using static SYRATO.Vb6Foundation.CommonFunctions_.ClassExtensions.StringExtensions;

namespace Foundation.Tests
{
    public class Vb6CommonFunctionsTests
    {
        [Fact]
        public void Decrypt_SyratoNumberText()
        {
            // Pairs of base-27 digits, each minus its pair number: "C3" = 66 - 1, "C5" = 68 - 2.
            Assert.Equal("AB", EncryptOrDecrypt.Decrypt(">C3C5"));
            Assert.Equal("klar", EncryptOrDecrypt.Decrypt("klar"));
        }

        [Fact]
        public void XorCipher_RoundTripsCodePage1252()
        {
            var encrypted = EncryptOrDecrypt.EncryptOrDecryptXor("Preis 5€ – „gut“");
            Assert.NotEqual("Preis 5€ – „gut“", encrypted);
            Assert.Equal("Preis 5€ – „gut“", EncryptOrDecrypt.EncryptOrDecryptXor(encrypted));
            Assert.Equal("Preis 5€ – „gut“", new DecryptEncryptVb6().DecryptXorFromVb6(encrypted));
            Assert.Throws<ArgumentException>(() => EncryptOrDecrypt.EncryptOrDecryptXor("  "));
        }

        [Fact]
        public void CleanPartNumber_RemovesStringsUppercasesAndDropsSpaces()
        {
            Assert.Equal("AB12X3", CleanPartNumber.GetCleanPartNumber(new GetCleanPartNumberParams("ab-12 x/3", new[] { "-", "/" })));
            Assert.Equal("ab 1", CleanPartNumber.GetCleanPartNumber(new GetCleanPartNumberParams("ab 1", null)));
        }

        [Fact]
        public void StringExtensions_LeftAndPlainText()
        {
            Assert.Equal("ab", "abc".Left(2));
            Assert.Equal("", "abc".Left(-1));
            var rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\*\generator Riched20;}\f0 Hallo \b Welt\b0\par Gr\'fc\'dfe \{1\} \u8364?}";
            Assert.Equal("Hallo Welt" + Environment.NewLine + "Grüße {1} €", rtf.ToPlainText());
            Assert.Equal("kein RTF", "kein RTF".ToPlainText());
        }
    }
}
