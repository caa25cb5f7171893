using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.ViewModels
{
    public class LanguageControllerIndexViewModel
    {
        public LanguageControllerIndexViewModel(IEnumerable<Language> activeLanguages)
        {
            ActiveLanguages = activeLanguages?.ToArray() ?? new Language[0];
        }

        public Language[] ActiveLanguages { get; }
    }

    public class UserWizardViewModel
    {
        public LanguageControllerIndexViewModel LanguageControllerIndexViewModel { get; set; }
        public bool TcsExists { get; set; }
        public bool TcsVersionAboveMinReq { get; set; }
    }

    /// <summary>
    /// A user as the user page edits it; the JPS and RMA keys travel as JSON text.
    /// </summary>
    public class UserDtoViewModel
    {
        public Guid Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Salutation { get; set; }
        public string PreName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string UserLanguage { get; set; }
        public int? VcsUserId { get; set; }
        public Guid? TcsUserId { get; set; }
        public string JpsResourceKeyData { get; set; }
        public string RmaResourceKeyData { get; set; }
        public UserPermissionDto[] Permissions { get; set; }
        public RoleDto[] Roles { get; set; }
        public bool IsSellezoAdmin { get; set; }
    }

    public class UserWizardDtoViewModel : UserDtoViewModel
    {
        public string RefUserId { get; set; }
        public string RefVcsUserId { get; set; }
        public string RefTcsUserId { get; set; }
        public string DateOfBirth { get; set; }
        public string DateOfEntry { get; set; }
        public string DateOfLeave { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string Mail { get; set; }
        public string Telephone { get; set; }
    }
}
