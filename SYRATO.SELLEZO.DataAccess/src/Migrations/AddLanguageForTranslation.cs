/*
 * Adds a table of language codes keyed by the code itself, so each code can appear only once.
 */
namespace SYRATO.SELLEZO.DataAccess_.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddLanguageForTranslation : DbMigration
    {
        public override void Up()
        {
            // The code is required and limited to 50 characters.
            CreateTable(
                "sellezo.LanguageForTranslation",
                c => new
                    {
                        LanguageCode = c.String(nullable: false, maxLength: 50),
                    })
                .PrimaryKey(t => t.LanguageCode);
            
        }
        
        public override void Down()
        {
            DropTable("sellezo.LanguageForTranslation");
        }
    }
}
