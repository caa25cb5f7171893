namespace SYRATO.Public.Enums.SparePart
{
    /// <summary>
    /// The members have no Description, and their values are implicit, starting at 0 for
    /// StandardSalesPrice.
    /// </summary>
    public enum PricingType
    {
        StandardSalesPrice, //Verkaufspreis


        BulkPrice, //Mengenpreis


        PromotionalPrice, //Aktionspreis


        IndividualPriceList, //Individuelle Preisliste


        SpecialCondition, //Besondere Konditionen


        SpecialDiscountCustomer
    }
}
