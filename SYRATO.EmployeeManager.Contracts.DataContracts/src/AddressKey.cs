/*
 * Pairs an address id with a contact id in one object; both are plain settable integers that start
 * at zero.
 */
namespace SYRATO.EmployeeManager.Contracts.DataContracts;

public class AddressKey
{
    public int AddressId { get; set; }

    public int ContactId { get; set; }
}
