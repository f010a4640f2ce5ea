/*
 * Holds the fields a barcode can encode, from contact details to a raw value, plus the barcode
 * format and subtype, which are written to JSON as enum names. It provides value equality over its
 * fields, a hash code and a field-by-field Clone. Converting it to text with ToString throws at
 * run time, and BarcodeDataSerializer is named as the route instead.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class BarcodeData
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Organization { get; set; }

        public string Position { get; set; }

        public string Email { get; set; }

        public string MobilePhone { get; set; }

        public string Url { get; set; }

        public string Phone { get; set; }

        public string Data { get; set; }

        public string BarcodeValue { get; set; }

        /// <summary>
        /// Nullable, so a barcode without a chosen format is written as null rather than as one of
        /// the enum names.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public WritableBarcodeFormat? BarcodeFormat { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public BarcodeSubType BarcodeSubType { get; set; }

        #region Equals

        /// <summary>
        /// Compares each string property ordinally with string.Equals. The two enum properties go
        /// through the object overload, which compares their boxed values, so a null format only
        /// equals another null format.
        /// </summary>
        protected bool Equals(BarcodeData other)
        {
            return string.Equals(FirstName, other.FirstName)
                   && string.Equals(LastName, other.LastName)
                   && string.Equals(Organization, other.Organization)
                   && string.Equals(Position, other.Position)
                   && string.Equals(Email, other.Email)
                   && string.Equals(MobilePhone, other.MobilePhone)
                   && string.Equals(Url, other.Url)
                   && string.Equals(Data, other.Data)
                   && string.Equals(Phone, other.Phone)
                   && string.Equals(BarcodeValue, other.BarcodeValue)
                   && string.Equals(BarcodeFormat, other.BarcodeFormat)
                   && string.Equals(BarcodeSubType, other.BarcodeSubType);
        }

        /// <summary>
        /// Every property is a string or an enum value, so copying each one gives a clone that
        /// shares no mutable state with the original.
        /// </summary>
        public BarcodeData Clone()
        {
            return new BarcodeData
            {
                FirstName = FirstName,
                LastName = LastName,
                Organization = Organization,
                Position = Position,
                Email = Email,
                MobilePhone = MobilePhone,
                Url = Url,
                Data = Data,
                Phone = Phone,
                BarcodeValue = BarcodeValue,
                BarcodeFormat = BarcodeFormat,
                BarcodeSubType = BarcodeSubType
            };
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((BarcodeData) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the fields with a multiply-by-397 and XOR pattern inside unchecked, so
                // overflow wraps instead of throwing. A null string contributes 0, and a null
                // BarcodeFormat also contributes 0 because a nullable without a value hashes to 0.
                var hashCode = (FirstName != null ? FirstName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (LastName != null ? LastName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Organization != null ? Organization.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Position != null ? Position.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Email != null ? Email.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (MobilePhone != null ? MobilePhone.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Url != null ? Url.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Phone != null ? Phone.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (BarcodeValue != null ? BarcodeValue.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (BarcodeFormat.GetHashCode());
                hashCode = (hashCode*397) ^ (BarcodeSubType.GetHashCode());
                return hashCode;
            }
        }

        /// <summary>
        /// Throws on every call so barcode data is never turned into text through ToString; the
        /// message points callers to BarcodeDataSerializer.
        /// </summary>
        [Obsolete("Use BarcodeDataSerializer")]
        public override string ToString()
        {
            throw new InvalidOperationException("BarcodeData.ToString should not be used. Use BarcodeDataSerializer instead");
        }

        #endregion
    }
}
