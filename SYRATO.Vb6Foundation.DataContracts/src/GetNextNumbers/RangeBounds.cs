/*
 * Read-only pair of an integer minimum and maximum, set once in the constructor.
 */
namespace SYRATO.Vb6Foundation.DataContracts.GetNextNumbers
{
    public class RangeBounds
    {
        #region Constructors

        /// <summary>
        /// No ordering is enforced, so the minimum may exceed the maximum; for example,
        /// RangeBounds(10, 5) is accepted as is.
        /// </summary>
        public RangeBounds(int minimum, int maximum)
        {
            _minimum = minimum;
            _maximum = maximum;
        }

        #endregion Constructors

        #region Fields

        private readonly int _minimum;
        private readonly int _maximum;

        #endregion Fields

        #region Properties

        public int Minimum
        {
            get { return _minimum; }
        }

        public int Maximum
        {
            get { return _maximum; }
        }

        #endregion Properties
    }
}
