/*
 * Averages a fixed-size ring of samples, all filled with an initial value at the start. Each
 * AddSample overwrites the oldest slot and wraps the index at the end of the array.
 */
namespace Core
{
    public class MovingAverage
    {
        private double[] samples;
        private uint index;

        public MovingAverage(double initialValue, uint size)
        {
            // With size 0, Average returns NaN (0/0) and AddSample throws.
            this.samples = new double[size];
            for (int i = 0; i < this.samples.Length; i++)
            {
                this.samples[i] = initialValue;
            }
        }

        public double Average()
        {
            double sum = 0;
            for (int i = 0; i < this.samples.Length; i++)
            {
                sum += this.samples[i];
            }
            // Size 3 and initial value 0, then AddSample(6), gives (6+0+0)/3 = 2.
            return sum / this.samples.Length;
        }

        public void AddSample(double value)
        {
            this.samples[this.index] = value;

            this.index++;

            if (this.index == this.samples.Length)
            {
                this.index = 0;
            }
        }
    }
}
