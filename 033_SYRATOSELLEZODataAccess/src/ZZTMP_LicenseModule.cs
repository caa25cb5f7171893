namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.Webdialog { public class LicenseModule { public int Id { get; set; } public string Name { get; set; } } }
