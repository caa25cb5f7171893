/*
 * Pairs a condition string with a restricted flag as a data contract and gives it value equality.
 * Two restrictions match when both fields match. The typed Equals, the object override,
 * GetHashCode and both operators all rest on that one comparison.
 */
using System;
using System.Runtime.Serialization;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public  class  LicenseRestriction :  IEquatable<SYRATO.LicensingContracts_.LicenseRestriction>
    {
        [DataMember(Order = 1)]
        public string Condition { get; set; }

        [DataMember(Order = 2)]
        public bool Restricted { get; set; }

        #region equal, get hash code and opertors
        public bool Equals(LicenseRestriction other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static string.Equals compares ordinally and case-sensitively, and treats two
            // null conditions as equal.
            return string.Equals(Condition, other.Condition) && Restricted == other.Restricted;
        }

        /// <summary>
        ///  override for GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so the condition hash times 397 is mixed with the
            // flag's hash. A null condition counts as 0, so with Restricted true the result is 0 ^
            // 1 = 1. Instances that are equal therefore hash alike.
            return (Condition != null ? Condition.GetHashCode() : 0) * 397 ^ Restricted.GetHashCode();
        }

        /// <summary>
        /// override for Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check means a derived-type instance never equals a base instance,
            // which keeps equality symmetric.
            if (obj.GetType()!=GetType())
            {
                return false;
            }

            return Equals((LicenseRestriction) obj);
        }

        /// <summary>
        /// equality operator, same result as Equals
        /// </summary>
        public static bool operator ==(LicenseRestriction left, LicenseRestriction right)
        {
            // object.Equals handles a null on either side before it calls the override, so two
            // nulls compare equal and this operator never calls itself.
            return object.Equals(left, right);
        }

        /// <summary>
        /// inequality operator, negated result of Equals
        /// </summary>
        public static bool operator !=(LicenseRestriction left, LicenseRestriction right)
        {
            return !object.Equals(left, right);
        } 
        #endregion
    }
}
