/*
 * Fixed-size buffer seeded with the initial value; Add overwrites the slots in turn and wraps to
 * 0, and Average sums every slot on each read.
 */
namespace Core
{
    public class RollingAverage
    {
        private double[] samples;
        private uint nextIndex;
        /// <summary>
        /// count must be positive: with zero, Average divides 0 by 0 and gives NaN, and Add throws.
        /// </summary>
        public RollingAverage(double initial, uint count) {
            this.samples = new double[count];
            for (int index = 0; index < samples.Length; index++) {
                this.samples[index] = initial;
            }
        }
        public double Average {
            get {
                double sum = 0;
                for (int index = 0; index < this.samples.Length; index++) {
                    sum += this.samples[index];
                }
                return sum / this.samples.Length;
            }
        }
        public void Add(double value) {
            this.samples[this.nextIndex] = value;
            this.nextIndex++;
            if (this.nextIndex == this.samples.Length) {
                this.nextIndex = 0;
            }
        }
    }
}
