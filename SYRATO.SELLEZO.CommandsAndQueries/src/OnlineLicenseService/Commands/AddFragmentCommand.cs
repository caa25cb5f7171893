/*
 * Carries a fragment name and an integer level as two serialized members of one ICommand.
 */
using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddFragmentCommand : ICommand
    {

        [DataMember]
        public string Name { get; }

        [DataMember]
        public int Level { get; }

        /// <summary>
        /// No check is applied to either value here.
        /// </summary>
        public AddFragmentCommand(string name, int level)
        {
            Name = name;
            Level = level;
        }
    }
}
