namespace Kalkulator1
{
    /// <summary>
    /// Allowed range of a number field. Callers treat 0..0 as no limit.
    /// </summary>
    public class ValidationRange
    {
        private string name;
        private int min;
        private int max;

        public ValidationRange(string name, int min, int max)
        {
            this.name = name;
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Range with a lower bound only: the upper bound is int.MaxValue.
        /// </summary>
        public ValidationRange(string name, int min)
            : this(name, min, int.MaxValue)
        {
        }

        public int getMin()
        {
            return min;
        }

        public int getMax()
        {
            return max;
        }
    }
}
