/*
 * Produces the text encoded in a barcode from a BarcodeData. Non-QR formats pass the stored value
 * through unchanged. QR codes choose one field by subtype, and any other subtype builds a vCard
 * from the contact fields and writes it with the vCard library's standard writer. That path
 * returns null when no contact field holds text.
 */
using System.IO;
using Dalrivex.DesignAtoms.Model.Items;
using Thought.vCards;

namespace Dalrivex.DesignAtoms.Serialization
{
    public class BarcodeDataSerializer
    {
        public static string Serialize(BarcodeData barcodeData)
        {
            // Subtype and contact fields are ignored for every format other than QR_CODE.
            if (barcodeData.BarcodeFormat != WritableBarcodeFormat.QR_CODE)
                return barcodeData.BarcodeValue;
            
            switch (barcodeData.BarcodeSubType)
            {
                case BarcodeSubType.Url:
                    return barcodeData.Url;
                case BarcodeSubType.Phone:
                    return barcodeData.Phone;
                case BarcodeSubType.Data:
                    return barcodeData.Data;
                // Website and Url both encode the same Url field.
                case BarcodeSubType.Website:
                    return barcodeData.Url;
                default:
                    {
                        // Name, organization and position only set the flag; the checks below add
                        // list entries and also set it, so a card with only an email is still
                        // written.
                        var includeRecord = !string.IsNullOrWhiteSpace(barcodeData.LastName)
                                            || !string.IsNullOrWhiteSpace(barcodeData.FirstName)
                                            || !string.IsNullOrWhiteSpace(barcodeData.Organization)
                                            || !string.IsNullOrWhiteSpace(barcodeData.Position);
                        var vCard = new vCard
                        {
                            FamilyName = barcodeData.LastName,
                            GivenName = barcodeData.FirstName,
                            Organization = barcodeData.Organization,
                            Title = barcodeData.Position,
                        };

                        if (!string.IsNullOrWhiteSpace(barcodeData.Url))
                        {
                            vCard.Websites.Add(new vCardWebsite(barcodeData.Url));
                            includeRecord = true;
                        }

                        // The mobile number is tagged Cellular and Phone is tagged Work, so a card
                        // can carry both numbers.
                        if (!string.IsNullOrWhiteSpace(barcodeData.MobilePhone))
                        {
                            vCard.Phones.Add(new vCardPhone(barcodeData.MobilePhone, vCardPhoneTypes.Cellular));
                            includeRecord = true;
                        }

                        if (!string.IsNullOrWhiteSpace(barcodeData.Phone))
                        {
                            vCard.Phones.Add(new vCardPhone(barcodeData.Phone, vCardPhoneTypes.Work));
                            includeRecord = true;
                        }

                        if (!string.IsNullOrWhiteSpace(barcodeData.Email))
                        {
                            vCard.EmailAddresses.Add(new vCardEmailAddress(barcodeData.Email));
                            includeRecord = true;
                        }

                        // Returns null rather than an empty card when all eight contact fields are
                        // null, empty or whitespace.
                        if (!includeRecord)
                            return null;

                        using (var writer = new StringWriter())
                        {
                            new vCardStandardWriter().Write(vCard, writer);

                            // Trailing line breaks left by the writer are trimmed so the encoded
                            // payload does not end with a newline.
                            return writer.ToString().TrimEnd('\n', '\r');
                        }
                    }
            }
        }
    }
}
