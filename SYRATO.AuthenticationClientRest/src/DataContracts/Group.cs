/*
 * Group as exchanged with the service: an id, a name, a description and its member users, all with
 * public setters that Newtonsoft.Json fills.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class Group
    {
        public Guid Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
        
        public IEnumerable<SyratoUser> Users 
        {
            get;
            set;
        }
    }
}
