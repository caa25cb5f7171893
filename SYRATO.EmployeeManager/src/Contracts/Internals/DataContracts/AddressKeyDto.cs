/*
 * Immutable composite key of an address id and a contact id, built only through Create, which
 * rejects zero for either id. Equality compares both ids, so the same pair hashes alike and is
 * equal through == and !=.
 */
using System;

namespace SYRATO.EmployeeManager.Contracts.Internals.DataContracts
{
    internal class AddressKeyDto
    {
        private AddressKeyDto(int addressId, int contactId)
        {
            AddressId = addressId;
            ContactId = contactId;
        }

        public int AddressId { get; }
        public int ContactId { get; }

        public static AddressKeyDto Create(int addressId, int contactId)
        {
            // Only zero is rejected; negative ids pass.
            if (addressId == 0)
            {
                throw new ArgumentException("Adress-Id darf nicht 0 sein", nameof(addressId));
            }

            if (contactId == 0)
            {
                throw new ArgumentException("Kontakt-Id darf nicht 0 sein", nameof(contactId));
            }

            return new AddressKeyDto(addressId, contactId);
        }

        protected bool Equals(AddressKeyDto other)
        {
            return AddressId == other.AddressId && ContactId == other.ContactId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps a derived instance from equalling a base one with the
            // same ids.
            if (obj.GetType() != GetType()) return false;
            return Equals((AddressKeyDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // For (1, 2), 397 ^ 2 gives 399; unchecked lets large ids wrap instead of
                // throwing.
                return (AddressId * 397) ^ ContactId;
            }
        }

        public static bool operator ==(AddressKeyDto left, AddressKeyDto right)
        {
            // Static object.Equals treats two nulls as equal before reaching the override.
            return Equals(left, right);
        }

        public static bool operator !=(AddressKeyDto left, AddressKeyDto right)
        {
            return !Equals(left, right);
        }
    }
}
