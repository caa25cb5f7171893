namespace SYRATO.Public.Enums.SparePart
{
    //all IIndent numbers are sorted after their importance, so this values should never be changed!!
    public enum PartState
    {
        /// <summary>
        /// The numeric order expresses importance, so comparing or sorting by value relies on these
        /// numbers, as the comment above the enum says.
        /// </summary>
        Available = 0, //article is normally available

        ReplacedBy = 1, //article is no longer available, but replaced by the one given by ReplacementNumber

        Unavailable = 2, //for a longer time unavailable

        NoLongerAvailable = 3, //article is no longer available

        PartNumberChanged = 4, //will only occur while SearhOnline.
        AlternativePart = 5 //Alternativteil, kann in der Datenbank noch nicht gespeichert werden!!!
    }
}
