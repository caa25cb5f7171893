/*
 * Holds a machine's name, Guid identifier and ClientStatus value as settable properties with no
 * logic.
 */
using System;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    public class MachineUpdateDto
    {
        public string MachineName { get; set; }
        public Guid Id { get; set; }
        public ClientStatus Status { get; set; }
    }
}
