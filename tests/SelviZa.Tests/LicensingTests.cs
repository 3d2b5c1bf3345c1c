/*
 * Checks license loading and merging. With no license file nothing is licensed, and an unsigned
 * file is refused even though its terms look valid. Append combines two licenses' expiry, version,
 * modules and products. Valid builds an in-memory license that expires ten days ahead, so those
 * checks need no file.
 */
using System;
using System.IO;
using System.Reflection;
using SelviZa.Exceptions;
using SelviZa.Licensing;
using Xunit;

namespace SelviZa.Tests
{
    public class LicensingTests
    {
        // The ECMA standard public key; its token is b77a5c561934e089.
        private static readonly byte[] EcmaKey = { 0, 0, 0, 0, 0, 0, 0, 0, 4, 0, 0, 0, 0, 0, 0, 0 };

        private static PceLicenseContext Valid(int version, params string[] modules)
        {
            PceLicenseContext license = new PceLicenseContext();
            license.Version = version;
            // Ten days ahead keeps the license unexpired for the whole run and leaves room for a
            // shorter expiry in the Append test.
            license.DateExpires = DateTime.Now.Date.AddDays(10);
            foreach (string module in modules)
                license.AddModule(module);
            return license;
        }

        [Fact]
        public void WithoutALicenceFileNoCallerIsLicensed()
        {
            Assert.False(LicenseUtilities.IsCallerLicensed());
            var e = Assert.Throws<LicensingException>(() => LicenseUtilities.ValidateCaller());
            Assert.StartsWith("License could not be created (Reason:", e.Message);
            // The reason names the missing file inside the general message.
            Assert.Contains("License file could not be found", e.Message);
            Assert.False(LicenseUtilities.SupportsModule("PCECORE"));
            Assert.Throws<LicensingException>(() => LicenseUtilities.ValidateModule("PCECORE"));
        }

        [Fact]
        public void UnsignedOrMissingFilesAreRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), "Pce.unsigned." + Guid.NewGuid() + ".xml");
            File.WriteAllText(file, "<license><company>C</company><version>3</version><expireDate>2100-01-01</expireDate>"
                + "<modules>PCECORE</modules></license>");
            try
            {
                PceLicenseContext license = new PceLicenseContext(file);
                // Without a signature the file's terms are ignored: the license is unset, counts
                // as expired and lists none of the file's modules.
                Assert.False(license.IsSet);
                Assert.True(license.Expired);
                Assert.Equal("The Alrinor Cyclone REGISTER License is invalid!", license.Failure);
                Assert.False(license.HasModule("PCECORE"));
            }
            finally
            {
                File.Delete(file);
            }

            // The same path, once deleted, reports the missing file instead.
            PceLicenseContext missing = new PceLicenseContext(file);
            Assert.StartsWith("License file '" + file + "' does not exist.", missing.Failure);
        }

        [Fact]
        public void AppendKeepsValidTermsAndMergesModules()
        {
            PceLicenseContext expired = new PceLicenseContext();
            PceLicenseContext valid = Valid(3, "A");
            // A default license counts as expired; appending a valid one takes over its terms and
            // modules.
            expired.Append(valid);
            Assert.False(expired.Expired);
            Assert.True(expired.HasModule("A"));

            PceLicenseContext shorter = Valid(3, "B");
            shorter.DateExpires = DateTime.Now.Date.AddDays(2);
            valid.Append(shorter);
            Assert.True(valid.HasModule("A") && valid.HasModule("B"));
            // Merging keeps the earlier of the two expiry dates.
            Assert.Equal(shorter.DateExpires, valid.DateExpires);

            PceLicenseContext version1 = Valid(1, "C");
            version1.Append(Valid(2, "D"));
            Assert.Equal(2, version1.Version);
            // The higher version wins, and PCECORE is present afterwards although neither license
            // added it.
            Assert.True(version1.HasModule("PCECORE") && version1.HasModule("D"));
        }

        [Fact]
        public void ProductsCountOnlyWhenBothLicencesListThem()
        {
            PceLicenseContext license = Valid(3);
            license.AddProduct("P", EcmaKey);
            // The token is derived from the given key and stored with the product.
            var product = Assert.Single(license.Products).Value;
            Assert.Equal(new byte[] { 0xb7, 0x7a, 0x5c, 0x56, 0x19, 0x34, 0xe0, 0x89 }, product.PublicKeyToken);

            license.Append(Valid(3));
            // After a license without products is appended, the assembly no longer counts as
            // privileged.
            Assert.False(license.HasPrivilegedAssembly);
        }

        [Fact]
        public void VersionsAndKeysFollowTheRules()
        {
            Assert.False(Valid(4).Compatible);
            Assert.True(Valid(3).Compatible);
            // The short key passes on a valid license but fails on a default one.
            Assert.True(Valid(3).VerifyLicenseeKey("short"));
            Assert.False(new PceLicenseContext().VerifyLicenseeKey("short"));
            // Modules come back joined by commas in the order they were added.
            Assert.Equal("A,B", Valid(3, "A", "B").GetModules());

            // A key shorter than 16 characters registers nothing; a null key throws, as written.
            LicenseUtilities.RegisterAssembly(Assembly.GetExecutingAssembly(), "short");
            Assert.Throws<NullReferenceException>(() => LicenseUtilities.RegisterAssembly(Assembly.GetExecutingAssembly(), null));
        }
    }
}
