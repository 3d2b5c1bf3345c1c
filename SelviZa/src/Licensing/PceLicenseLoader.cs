using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace SelviZa.Licensing
{
    using StringTable = global::CloudWorx.Net.StringTable;
    using Tags = PceLicenseContext.XmlTags;

    /// <summary>
    /// Reads a licence file (XML with the PceLicenseContext.XmlTags elements) into a context.
    /// The file must carry an XML signature made with the publisher's signing key, which is
    /// checked against the public key of the CloudWorx.Net.Resource table; a file that is
    /// missing, unsigned, wrongly signed or malformed leaves the context invalid with a reason.
    /// </summary>
    internal class PceLicenseLoader
    {
        private readonly PceLicenseContext _Context;

        public PceLicenseLoader(PceLicenseContext context)
        {
            _Context = context;
        }

        public void LoadLicense(string licenseFile)
        {
            if (string.IsNullOrEmpty(licenseFile) || !File.Exists(licenseFile))
            {
                _Context.Invalidate(false, StringTable.LicenseFileNotExistFormat(licenseFile));
                return;
            }

            try
            {
                XmlDocument document = new XmlDocument();
                document.PreserveWhitespace = true;
                document.Load(licenseFile);

                if (!IsSignatureValid(document))
                {
                    _Context.Invalidate(false, StringTable.LicenseInvalidSimpleFormat());
                    return;
                }

                XmlElement license = document.DocumentElement;
                if (license == null || license.Name != Tags.License)
                {
                    _Context.Invalidate(false, StringTable.LicenseInvalidSimpleFormat());
                    return;
                }

                _Context.Company = Text(license, Tags.Company);
                _Context.Version = int.Parse(Text(license, Tags.Version), CultureInfo.InvariantCulture);
                _Context.DateIssued = Date(license, Tags.IssueDate, DateTime.Now.Date);
                _Context.DateExpires = Date(license, Tags.ExpireDate, DateTime.MaxValue.Date);
                _Context.DateLimitBuild = Date(license, Tags.BuildLimitDate, DateTime.MaxValue.Date);
                _Context.SetModules(Text(license, Tags.Modules));

                foreach (XmlElement product in license.GetElementsByTagName(Tags.PrivilegedAssembly))
                    _Context.AddProduct(Text(product, Tags.ProductName), Convert.FromBase64String(Text(product, Tags.PublicKey)));

                _Context.IsSet = true;
            }
            catch (Exception e)
            {
                _Context.Invalidate(false, StringTable.LicenseCreationFailureFormat(e.Message));
            }
        }

        /// <summary>
        /// The enveloped signature must verify with the publisher's public key.
        /// </summary>
        private static bool IsSignatureValid(XmlDocument document)
        {
            XmlNodeList signatures = document.GetElementsByTagName(Tags.Signature, SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                return false;

            using (RSA key = RSA.Create())
            {
                key.FromXmlString(global::CloudWorx.Net.Resource.SigningKey_public);
                SignedXml signed = new SignedXml(document);
                signed.LoadXml((XmlElement)signatures[0]);
                return signed.CheckSignature(key);
            }
        }

        private static string Text(XmlElement parent, string tag)
        {
            XmlNode node = parent[tag];
            return node == null ? "" : node.InnerText.Trim();
        }

        /// <summary>
        /// A missing date means no limit of that kind.
        /// </summary>
        private static DateTime Date(XmlElement parent, string tag, DateTime missing)
        {
            string text = Text(parent, tag);
            return text.Length == 0 ? missing : DateTime.Parse(text, CultureInfo.InvariantCulture).Date;
        }
    }
}
